/*
 * Runs the day-by-day schedule of game events and cooking contests as a singleton. Init loads
 * event definitions from a Resources asset and splits them into random and predesigned lists. Each
 * day NextDay clears the ongoing events. EvaluateEventsForNextDay then starts the contest chosen
 * the day before, starts events queued by name, rolls random events by fame level and may pick
 * tomorrow's contest. Update ticks each ongoing event every frame during a game, granting
 * experience and dropping it once it completes. The recipe methods bind the day's recipes to
 * events whose actions need one, and contest instances are built lazily from Contests and
 * discarded before each save load.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using CS.GUI;
using CS.CookingSchool;
using WI;
using LanleTix;

public class EventsManager : LanleTix.Singleton<EventsManager>
{

    /// <summary>
    /// Source definitions of contests. LoadContests turns each one into an instance through
    /// GetInstance, and every other method reads and writes prizes on those instances through
    /// loadedContests, not on these entries.
    /// </summary>
    public List<Contest> Contests = new List<Contest>();
    /// <summary>
    /// Lazily built contest instances. ClearContests empties this list, and the next read of
    /// loadedContests rebuilds it.
    /// </summary>
    private List<Contest> _contests = new List<Contest>();

    /// <summary>
    /// Recomputed on each non-contest day before the draw for tomorrow's contest; because entries
    /// are appended with AddRange, the same contest can appear more than once.
    /// </summary>
    public List<Contest> availableContests = new List<Contest>();

    /// <summary>
    /// Runtime copies of the definitions with isRandom set, sorted by Priority from highest to
    /// lowest, so higher-priority events are rolled first each day.
    /// </summary>
    private List<CsimEvent> randomEvents = new List<CsimEvent>();
    private List<CsimEvent> predesignedEvents = new List<CsimEvent>();

    [HideInInspector]
    public List<BaseCsimEvent> _currentOngoingEvents = new List<BaseCsimEvent>();

    [HideInInspector]
    public List<string> _eventsToTrigger = new List<string>();


    [HideInInspector]
    public int LastContestID = -1;

    [HideInInspector]
    public int LastContestDay = -1;

    [HideInInspector]
    public Contest contestToTrigger = null;

    public bool ContestDay { get; set; }
    public bool DaySkipped { get; set; }
    public bool AnyEventsWithoutRecipes
    {
        get
        {
             // True when an ongoing event that needs a recipe has a ModifyDish action with no
             // recipe yet; SetRecipeToRandomEvent uses the same filter to pick a target.
             return _currentOngoingEvents.Any(d => d.RequiresRecipe && d.actions.Any(p => p is ModifyDish && p.GetRecipe() == null));
        }       
    }
    public RecipesManager.RecipeStart JurorRecipe { get; set; }


    /// <summary>
    /// Builds the instances on first read. If Contests is empty, LoadContests runs again on every
    /// read and the result stays empty.
    /// </summary>
    private IReadOnlyList<Contest> loadedContests
    {
        get
        {
            if (_contests.Count == 0)
            {
                LoadContests();
            }
            return _contests;
        }
    }

    [HideInInspector]
    public bool IsJurorDay
    {
        get
        {
            // A juror day is any day with an ongoing event that holds a JurorExam action; the
            // juror getters below return null when this is false.
            return _currentOngoingEvents.Any(d => d.actions.Any(p => p is JurorExam));
        }
    }

    protected override void Init()
    {
        base.Init();
        // Dropping the instances before a load means the next read of loadedContests rebuilds them
        // from Contests instead of keeping prizes from the previous session.
        Game.SaveLoadManager.BeforeLoad += ClearContests;
        LoadEvents();        
    }

    protected void ClearContests() => _contests = new List<Contest>();

    /// <summary>
    /// Logs an error for each ID from 0 up to the largest ID that two or more definitions share
    /// across both lists. For example, with a largest ID of 5 it checks IDs 0 to 5, and negative
    /// IDs are never checked.
    /// </summary>
    private void CheckForDuplicatedIds()
    {
        int max = Mathf.Max(predesignedEvents.Max(d => d.EventID), randomEvents.Max(p => p.EventID));
        for(int i = 0; i < max + 1; i++)
        {
            int predesignedEventsCount = predesignedEvents.Count(d => d.EventID == i);
            int randomEventsCount = randomEvents.Count(d => d.EventID == i);
            if(predesignedEventsCount + randomEventsCount > 1)
            {
                Debug.LogError("DUPLICATED EVENTS WITH ID: " + i);
            }
        }
    }

    private void Update()
    {
        if(GameManager.DuringGame)
        {
            UpdateEvents();
        }
    }

    /// <summary>
    /// Ticks every ongoing event. A completed event first grants the experience of its definition,
    /// looked up by ID, and is then removed in place. The i-- step keeps the loop from skipping the
    /// next event: if index 2 completes, the event at index 3 moves to index 2 and is still ticked
    /// in the same pass.
    /// </summary>
    void UpdateEvents()
    {
        for(int i = 0; i < _currentOngoingEvents.Count; i++)
        {
            _currentOngoingEvents[i].Update(Time.deltaTime);

            if(_currentOngoingEvents[i].isCompleted)
            {
                if (_currentOngoingEvents[i].ShouldGrantExperience)
                {
                    PlayerStats.Me.AddExperience(GetEventExperience(_currentOngoingEvents[i].ID), PlayerStats.ExperienceType.Event);
                }
                _currentOngoingEvents.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Searches the predesigned definitions before the random ones, and the first definition whose
    /// ID matches wins. If none matches, it logs and returns null, which callers must handle.
    /// </summary>
    BaseCsimEvent LoadEvent(int eventID)
    {
        for(int i = 0; i < predesignedEvents.Count; i++)
        {
            if(predesignedEvents[i].EventID == eventID)
            {
                return LoadEvent(predesignedEvents[i]);
            }
        }

        for (int i = 0; i < randomEvents.Count; i++)
        {
            if (randomEvents[i].EventID == eventID)
            {
                return LoadEvent(randomEvents[i]);
            }
        }
        Debug.Log("EVENT WITH THAT NAME WAS NOT FOUND");

        return null;
    }

    /// <summary>
    /// Looks events up by name in the same order as the ID overload: predesigned first, then
    /// random, first match wins, and null with a log message when nothing matches.
    /// </summary>
    BaseCsimEvent LoadEvent(string EventName)
    {
        for (int i = 0; i < predesignedEvents.Count; i++)
        {
            if (predesignedEvents[i].Name == EventName)
            {
                return LoadEvent(predesignedEvents[i]);
            }
        }

        for (int i = 0; i < randomEvents.Count; i++)
        {
            if (randomEvents[i].Name == EventName)
            {
               return LoadEvent(randomEvents[i]);
            }
        }

        Debug.Log("EVENT WITH THAT NAME ("+EventName+")  WAS NOT FOUND");

        return null;
    }

    /// <summary>
    /// Builds a one-action event straight from code, without any definition or ID, and starts it at
    /// once.
    /// </summary>
    public void CreateRecipeUnlockEvent(Recipe r)
    {
        BaseCsimEvent csimEvent = new BaseCsimEvent();
        csimEvent.actions.Add(new UnlockRecipe(r));
        _currentOngoingEvents.Add(csimEvent);
    }
    public void CreateRecipeUnlockEvent(int recipeID)
    {
        BaseCsimEvent csimEvent = new BaseCsimEvent();
        csimEvent.actions.Add(new UnlockRecipe(recipeID));
        _currentOngoingEvents.Add(csimEvent);
    }
    /// <summary>
    /// Returns the first ongoing event that needs a recipe and whose current recipe
    /// RecipesManager.IsSameRecipe matches with r, or null if there is none.
    /// </summary>
    public BaseCsimEvent GetRecipeEvent(Recipe r)
    {
        foreach(var iter in _currentOngoingEvents)
        {
            if(iter.RequiresRecipe)
            {
                RecipesManager.RecipeStart rs = iter.GetRecipe();
                if (rs != null && RecipesManager.IsSameRecipe(rs, r))
                {
                    return iter;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// If enqueueing is requested and the menu tutorial is required, the event goes onto the menu
    /// service queue even when the notification ID is empty. Otherwise it starts only when the ID
    /// is non-empty.
    /// </summary>
    public void CreateIntercomCustomEvent(string eventNotificationID, Intercom.Speaker speaker, Intercom.Attitude attitude, string[] objects = null, bool shouldBeEnqueued = false)
    {
        BaseCsimEvent csimEvent = new BaseCsimEvent();
        csimEvent.actions.Add(new IntercomeNotify(eventNotificationID, speaker, attitude, objects));

        if (shouldBeEnqueued && Game.Services.TryGetService<ClassicGameService>(out ClassicGameService service))
        {
            if(service.MenuService?.IsMenuTutorialRequired ?? false)
            {
                service.MenuService.enqueuedIntercomMessages.Enqueue(csimEvent);
                return;
            }
        }
        if (!string.IsNullOrEmpty(eventNotificationID))
        {
            _currentOngoingEvents.Add(csimEvent);
        }
    }

    /// <summary>
    /// Turns a definition into a runtime event. Each action class is resolved from its ActionName
    /// through Type.GetType and built with Activator, so ActionName must name a loadable type
    /// derived from BaseCsimEventAction. Each action is then initialised from its definition entry.
    /// </summary>
    BaseCsimEvent LoadEvent(CsimEvent cEvent)
    {
        BaseCsimEvent baseCsimEvent = new BaseCsimEvent();
        baseCsimEvent.ID = cEvent.EventID;
        foreach(CsimEventAction eventAction in cEvent.actions)
        {
            BaseCsimEventAction eventAction2 = Activator.CreateInstance(Type.GetType(eventAction.ActionName)) as BaseCsimEventAction;
            eventAction2.Initialize(eventAction);
            baseCsimEvent.actions.Add(eventAction2);
        }

        return baseCsimEvent;
    }

    public BaseCsimEvent GetJurorEvent()
    {
        if(IsJurorDay)
        {
            // Returns only the first event with a JurorExam action; any later juror events are
            // ignored.
            return _currentOngoingEvents.FirstOrDefault(d => d.actions.Any(p => p is JurorExam));
        }
        return null;
    }
    public JurorExam GetJurorAction()
    {
        if (IsJurorDay)
        {
            var item = _currentOngoingEvents.FirstOrDefault(d => d.actions.Any(p => p is JurorExam));
            if (item != null)
            {
                return item.actions.FirstOrDefault(d => d is JurorExam) as JurorExam;
            }
        }        
        return null;
    }

    /// <summary>
    /// Coroutine that finishes at once when there is no juror exam or the exam has no assigned
    /// recipe. Otherwise it waits frame by frame until the exam or its AssignedRecipe becomes null.
    /// </summary>
    public IEnumerator WaitUntilExamFinished()
    {
        var exam = GetJurorAction();

        if(LanleTix.Extensions.IsNotNull(exam) && LanleTix.Extensions.IsNotNull(exam.AssignedRecipe))
        {
            yield return new WaitUntil(() => LanleTix.Extensions.IsNull(exam) || LanleTix.Extensions.IsNull(exam.AssignedRecipe));
        }
    }

    public JurorExamNotification GetJurorNotificationAction()
    {
        if (IsJurorDay)
        {
            var item = _currentOngoingEvents.FirstOrDefault(d => d.actions.Any(p => p is JurorExamNotification));
            if (item != null)
            {
                return item.actions.FirstOrDefault(d => d is JurorExamNotification) as JurorExamNotification;
            }
        }
        return null;
    }

    /// <summary>
    /// Null when it is not a juror day or no juror exam is found.
    /// </summary>
    public RecipesManager.RecipeStart GetJurorRecipe()
    {
        var jurorAction = GetJurorAction();
        if(jurorAction != null)
        {
            return jurorAction.GetRecipe();
        }

        return null;
    }

    /// <summary>
    /// Rebinds event recipes after the recipe lists change. On a juror day the juror recipe is
    /// refreshed first. After that, each event with a ModifyDish recipe is matched to tomorrow's
    /// recipes by saveID, falling back to the current recipes by globalId. The match is written
    /// into every action of that event that needs a recipe.
    /// </summary>
    public void RefreshEvents()
    {
        if (IsJurorDay)
        {
            Recipe recipeFromList = LanleTix.TemporalSingleton<RecipesManager>.Me.currentRecipes.FirstOrDefault(d => d.IsJurorRecipe);
            if (recipeFromList != null)
            {
                // When the current recipes hold the juror recipe, it is written into the existing
                // JurorRecipe object, which is then pushed to the juror actions.
                JurorRecipe.recipe = recipeFromList;
                SetJurorRecipe(JurorRecipe);
            }
            else if(JurorRecipe != null)
            {
                // Fallback: swaps JurorRecipe for the entry in forThisDayRecipes that has the same
                // saveID.
                var incoming = LanleTix.TemporalSingleton<RecipesManager>.Me.forThisDayRecipes.FirstOrDefault(d => d.saveID == JurorRecipe.saveID);
                if (incoming != null)
                {
                    JurorRecipe = incoming;
                    SetJurorRecipe(incoming);
                }
            }
        }

        foreach (BaseCsimEvent iter in _currentOngoingEvents)
        {          
            if (iter.RequiresRecipe)
            {
                if(iter.actions.Any(d => d is ModifyDish))
                {
                    // Only the first ModifyDish action's recipe is used as the lookup key for the
                    // whole event.
                    var rs = iter.actions.FirstOrDefault(d => d is ModifyDish).GetRecipe();
                    if(rs != null)
                    {
                        var incoming = LanleTix.TemporalSingleton<RecipesManager>.Me.forThisDayRecipes.FirstOrDefault(d => d.saveID == rs.saveID);
                        
                        if (incoming != null)
                        {
                            iter.actions.Where(d => d.needsRecipe).ToList().ForEach(p => p.SetRecipe(incoming));

                        }
                        else
                        {
                            Recipe recipeFromList = LanleTix.TemporalSingleton<RecipesManager>.Me.currentRecipes.FirstOrDefault(d => d.globalId == rs.recipe.globalId);
                            if (recipeFromList != null)
                            {                                
                                iter.actions.Where(d => d.needsRecipe).ToList().ForEach(p => p.SetRecipe(recipeFromList));
                            }
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Writes rs into every action of the first juror event that needs a recipe; it does nothing
    /// when no juror event is ongoing.
    /// </summary>
    public void SetJurorRecipe(RecipesManager.RecipeStart rs)
    {
        BaseCsimEvent jurorEvent = GetJurorEvent();
        if (jurorEvent != null)
        {
            jurorEvent.actions.ForEach(value =>
            {
                if (value.needsRecipe)
                {
                    value.SetRecipe(rs);
                }
            });
        }
    }

    /// <summary>
    /// The first contest with a given ID is kept; later ones with the same ID are logged and
    /// skipped.
    /// </summary>
    void LoadContests()
    {
        foreach (var contest in Contests)
        {
            if (_contests.Any(p => p.ID == contest.ID)) Debug.LogError("MULTIPLE CONTESTS WITH THE SAME ID: " + contest.ID);
            else
            {
                _contests.Add(contest.GetInstance());
            }
        }
    }

    void LoadEvents()
    {
        // Loads the definitions from Resources/EventsData; entries go into the random or
        // predesigned list according to isRandom.
        CsimEventsAsset csimEventsAsset = (CsimEventsAsset)Resources.Load<ScriptableObject>("EventsData/CsimEventsAsset");

        foreach (var cEvent in csimEventsAsset.events)
        {
            if (cEvent.isRandom)
            {
                randomEvents.Add( cEvent.CopyObject<CsimEvent>());
            }
            else
            {
                predesignedEvents.Add(cEvent.CopyObject<CsimEvent>());
            }
        }

        randomEvents = randomEvents.OrderByDescending(p => p.Priority).ToList();
    }

    /// <summary>
    /// Null or empty names are ignored. Duplicate names are kept, so the same event starts once for
    /// each time it was added.
    /// </summary>
    public void AddEventForNextDay(string name)
    {
        if(!String.IsNullOrEmpty(name))
            _eventsToTrigger.Add(name);
    }

    /// <summary>
    /// Does nothing while the first-play tutorial is active. Ongoing events are cleared before
    /// evaluation so none carry over into the new day. Daily quests are prepared only above fame
    /// level 0: PerksConstants.QuestCount quests when the BusyDay perk is unlocked, otherwise one.
    /// </summary>
    public void NextDay()
    {
        if (!FirstPlayTutorial.Active)
        {
            DaySkipped = false;

            FameInfo fi = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);

            _currentOngoingEvents.Clear();

            EvaluateEventsForNextDay(fi);

            if(PlayerStats.Me.fameLevel > 0)
            {
                if(SkillSystem.TryGetPerkStatic<BusyDay>(out BusyDay busyDay) && busyDay.IsUnlock)
                {
                    Game.CurrentClassicGameService.DailyQuests.PrepareQuests(PerksConstants.Me.QuestCount);
                }
                else
                {
                    Game.CurrentClassicGameService.DailyQuests.PrepareQuests(1);
                }
            }
        }
       
    }

    /// <summary>
    /// Searches the random definitions before the predesigned ones and returns 0 when no definition
    /// has the ID.
    /// </summary>
    public int GetEventExperience(int eventID)
    {
        foreach(CsimEvent iter in randomEvents)
        {
            if(iter.EventID == eventID)
            {
                return iter.ExperienceGain;
            }
        }

        foreach (CsimEvent iter in predesignedEvents)
        {
            if (iter.EventID == eventID)
            {
                return iter.ExperienceGain;
            }
        }

        return 0;
    }

    /// <summary>
    /// Sandbox mode skips all of this, including RecipesManager.NextDay.
    /// </summary>
    void EvaluateEventsForNextDay(FameInfo fi)
    {
        if(GameManager.Me.IsSandboxMode)
        {
            return;
        }

        ContestDay = false;

        // A contest scheduled the day before makes this a contest day. It records the contest as
        // the last one with today's date and queues intercom messages, plus a first-contest
        // message and milestone only once.
        if (contestToTrigger != null)
        {
            ContestDay = true;
            LastContestID = contestToTrigger.ID;
            LastContestDay = PlayerStats.Me.DayNum;
            contestToTrigger = null;
            if(!PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstContestOccured))
            {
                CreateIntercomCustomEvent("EVENT_CONTEST_DAYSTART_FIRST", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, true);
                PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.FirstContestOccured);
            }

            CreateIntercomCustomEvent("EVENT_CONTEST_DAYSTART", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, new string[] { Contest.GetLocId(LastContestID) }, true);
        }

        // The argument is false on contest days.
        RecipesManager.Me.NextDay(!ContestDay);

        if (_eventsToTrigger.Count > 0)
        {
            // Iterates over a copy because names are removed from _eventsToTrigger inside the
            // loop.
            List<string> _tempToTrigger = new List<string>(_eventsToTrigger);
            foreach(var _tr in _tempToTrigger)
            {
                _eventsToTrigger.Remove(_tr);
                BaseCsimEvent csimEvent = LoadEvent(_tr);
                if (csimEvent != null)
                {
                    _currentOngoingEvents.Add(csimEvent);
                }
            }
        }

        // Warns once a star has been earned when fame falls below minFame raised by the warning
        // percentage. For example, with minFame 100 and 0.1, the warning fires below 110.
        if (PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstStarEarned) && fi.level > 0 && PlayerStats.Me.fame < (fi.minFame + fi.minFame * Constants.Me.FameLooseWarningPercentage) )
        {
            CreateIntercomCustomEvent("EVENT_FAME_STAR_RISK", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null);
        }

        if (!ContestDay)
        {
     
            if (PlayerStats.Me.jurorToAppear)
            {
                // Starts the event named JurorEvent at once; InvokeEvent returns null without
                // starting it during the tutorial or cooking school.
                InvokeEvent("JurorEvent", 0.0f);
            }

            // Rolls each random event allowed at the current fame level. While a random draw falls
            // below GetProbability, the event is invoked and counted until the cap for this fame
            // level is reached. For example, with x = 1, y = 3 and decreasedProbability 0.5, the
            // first invocation is drawn at probability 1, the second and third at 0.5 each, and
            // then the probability is 0.
            var events = randomEvents.Where(d => d.RequiredFameLevel <= PlayerStats.Me.fameLevel);
            foreach (CsimEvent cEvent in events)
            {
                if (cEvent.CanHappen())
                {
                    int numberOfEvents = 0;
                    while (UnityEngine.Random.value < GetProbability(cEvent, numberOfEvents))
                    {
                        if(numberOfEvents < cEvent.randomEventMaxEncounters[fi.level].y)
                        {
                            // Stops rolling this event when its definition cannot be loaded.
                            if (InvokeEvent(cEvent.EventID) == null)
                            {
                                break;
                            }
                            numberOfEvents += 1;
                            cEvent.TriggerDelay();
                        }
                        else
                        {
                            break;
                        }
                        
                    }
                    // Records how many times the event ran today; events that cannot happen call
                    // DecreaseDelay instead.
                    cEvent.SetPrevDaysEncounters(numberOfEvents);
                }
                else
                {
                    cEvent.DecreaseDelay();
                }
            }

            // A contest is allowed when none has happened yet, when all gold statues are collected
            // and no more than allGoldsAchievedInterval days have passed, or when at least
            // minDifferentInterval days have passed. For example, with the last contest on day 10,
            // today 14 and an interval of 3, 4 ≥ 3 allows one.
            bool isAllGolds = 
                PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.AllGoldStatuesCollected)
                && !(PlayerStats.Me.DayNum - this.LastContestDay > Constants.Me.contestInfos.allGoldsAchievedInterval);
            bool isClassicPossible =
                PlayerStats.Me.DayNum - this.LastContestDay >= Constants.Me.contestInfos.minDifferentInterval;
            bool? isAttendingContest = null;

            // A rejection in the menu records the rejected contest as the last one dated today,
            // which affects the intervals on later days. The flags above were computed earlier,
            // but a false answer still skips today's draw below.
            if(Game.Services.TryGetService<ClassicGameService>(out ClassicGameService service))
            {
                if(service.MenuService != null && GUIKitchen.Me.BasicCustomMenu.isAttendingContest != null)
                {
                    isAttendingContest = GUIKitchen.Me.BasicCustomMenu.isAttendingContest;
                    if (isAttendingContest == false)
                    {
                        this.LastContestID = GUIKitchen.Me.BasicCustomMenu.lastRejectedContestID;
                        this.LastContestDay = PlayerStats.Me.DayNum;
                    }
                }
            }

            if (this.LastContestDay == -1 || isAllGolds || isClassicPossible)
            {
                // No answer from the menu (null) is treated as attending.
                if (isAttendingContest == null || isAttendingContest == true)
                {
                    // With exactly two possible contests, the last contest is added again once
                    // minGoldStatueLeftInterval days have passed. With zero or one possible
                    // contest, every contest with no prize that is not the rat contest is added.
                    this.availableContests = this.loadedContests.Where(p => p.isPossible).ToList();
                    List<Contest> forbiddenContests = this.loadedContests.Where(p => p.acquiredPrize == PrizeType.None && p.rewardID != Constants.Me.contestInfos.ratRewardID).ToList();
                    if (this.availableContests.Count > 1)
                    {
                        if (this.availableContests.Count < 3)
                        {
                            List<Contest> _temp = this.loadedContests.Where(p => p.ID == this.LastContestID && !(PlayerStats.Me.DayNum - this.LastContestDay < Constants.Me.contestInfos.minGoldStatueLeftInterval)).ToList();
                            if (_temp.Count > 0)
                            {
                                this.availableContests.AddRange(_temp);
                            }
                        }
                    }
                    else
                    {
                        this.availableContests.AddRange(forbiddenContests);
                    }

                    // Draws tomorrow's contest with probability contestsChance; because the
                    // comparison is <=, a chance of 1 always draws when the pool is not empty.
                    if (this.availableContests.Count > 0 && UnityEngine.Random.value <= Constants.Me.contestInfos.contestsChance)
                    {
                        this.contestToTrigger = this.availableContests.RandomElement<Contest>();
                    }
                    if (this.contestToTrigger != null)
                    {
                        CreateIntercomCustomEvent("EVENT_CONTEST_TOMORROW", Intercom.Speaker.Manager, Intercom.Attitude.Positive, new string[] { "contest_" + this.contestToTrigger.ID.ToString() }, true);
                        if (!PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstContestOccured))
                        {
                            CreateIntercomCustomEvent("EVENT_CONTEST_TOMORROW_FIRST", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, true);
                        }
                    }
                }
            }
        }

        
    }

    /// <summary>
    /// Picks one random ongoing event still missing a ModifyDish recipe and gives rs to all of its
    /// actions that need a recipe. Returns false when no such event exists.
    /// </summary>
    public bool SetRecipeToRandomEvent(RecipesManager.RecipeStart rs)
    {
        var adjustedItems = _currentOngoingEvents.Where(d => d.RequiresRecipe &&
        d.actions.Any(p => p is ModifyDish && p.GetRecipe() == null)).ToList();

        if (adjustedItems.Count > 0)
        {
            adjustedItems.RandomElement().actions.ForEach(d => { if (d.needsRecipe) d.SetRecipe(rs); });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Null when no loaded contest has the ID.
    /// </summary>
    public Contest GetContest(int contestId)
    {
        return loadedContests.FirstOrDefault(p => p.ID == contestId);
    }

    

    /// <summary>
    /// The argument is matched against contest IDs through GetContest, not used as a list position;
    /// contestToTrigger becomes null if no contest matches.
    /// </summary>
    public Contest ScheduleContestForNextDay(int index)
    {
        contestToTrigger = GetContest(index);
        Debug.Log("Next day Contest: " + contestToTrigger);
        return contestToTrigger;
    }

    private Contest ScheduleContestForNextDay(IReadOnlyList<Contest> available)
    {
        contestToTrigger = available.RandomElement();
        Debug.Log("Next day Contest: " + contestToTrigger);

        return contestToTrigger;
    }


    
    /// <summary>
    /// Draws from all loaded contests, ignoring isPossible and the intervals, and sets
    /// contestToTrigger.
    /// </summary>
    public Contest DrawRandomContestForTests()
    {
        return ScheduleContestForNextDay(loadedContests);
    }

    /// <summary>
    /// Returns 1 below the x cap for the player's fame level, decreasedProbability below the y cap,
    /// and 0 from y on.
    /// </summary>
    float GetProbability(CsimEvent ev, float numberOfEvents)
    {
        if(numberOfEvents < ev.randomEventMaxEncounters[PlayerStats.Me.fameLevel].x)
        {
            return 1.0f;
        }
        else 
        if(numberOfEvents < ev.randomEventMaxEncounters[PlayerStats.Me.fameLevel].y)
        {
            return ev.decreasedProbability;
        }
        return 0.0f;
    }

    IEnumerator StartEventWithDelay(BaseCsimEvent cEvent, float delayTime)
    {
        // The start waits for the requested delay plus the event's own delayTime.
        yield return new WaitForSeconds(delayTime + cEvent.delayTime);
        StartEvent(cEvent);
    }

    /// <summary>
    /// Null events are ignored, so a failed lookup starts nothing.
    /// </summary>
    void StartEvent(BaseCsimEvent cEvent)
    {
        if (cEvent != null)
        {
            _currentOngoingEvents.Add(cEvent);
        }
    }   

    /// <summary>
    /// Returns null without loading during the first-play tutorial or cooking school. A non-zero
    /// delay starts through a coroutine. Enqueueing puts the event on the menu queue, and it is not
    /// started when the service is absent. Otherwise it starts at once. The event is returned in
    /// every case and may be null.
    /// </summary>
    public BaseCsimEvent InvokeEvent(string eventName, float delay = 0.0f, bool enqueueForAfterMenuCompletion = false)
    {
        if (FirstPlayTutorial.Active || CookSchoolManager.Active)
        {
            return null;
        }
        

        BaseCsimEvent cEvent = LoadEvent(eventName);
        if (delay != 0.0f)
        {
            StartCoroutine(StartEventWithDelay(cEvent, delay));
        }
        else if(enqueueForAfterMenuCompletion)
        {
            if(Game.Services.TryGetService<ClassicGameService>(out var service))
            {
                service.MenuService.enqueuedIntercomMessages.Enqueue(cEvent);
            }                
        }
        else
        {
            StartEvent(cEvent);
        }
        return cEvent;
    }

    /// <summary>
    /// Unlike the name overload, this does not check the tutorial flags and always starts through
    /// the coroutine, so the event's own delayTime applies even when delay is 0.
    /// </summary>
    public BaseCsimEvent InvokeEvent(int id, float delay = 0.0f)
    {
        BaseCsimEvent cEvent = LoadEvent(id);
        StartCoroutine(StartEventWithDelay(cEvent, delay));
        return cEvent;
    }

    /// <summary>
    /// Maps contest ID to prize for each contest that has a prize. If an ID appears twice, the
    /// smaller PrizeType value is kept.
    /// </summary>
    public Dictionary<int, PrizeType> GetEventsPrizes()
    {
        Dictionary<int, PrizeType> dict = new Dictionary<int, PrizeType>();

        foreach(var contest in loadedContests)
        {
            if(contest.acquiredPrize != PrizeType.None)
            {
                if(!dict.ContainsKey(contest.ID))
                {
                    dict.Add(contest.ID, contest.acquiredPrize);
                }
                else if(dict[contest.ID] > contest.acquiredPrize)
                {
                    dict[contest.ID] = contest.acquiredPrize;
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// Applies saved prizes to the loaded instances; IDs that match no contest are logged.
    /// </summary>
    public void SetEventsPrizesAcquired(Dictionary<int, PrizeType> prizes)
    {
        foreach (KeyValuePair<int, PrizeType> prize in prizes)
        {
            Contest contestFromDict = loadedContests.FirstOrDefault(x => x.ID == prize.Key);
            if (contestFromDict != null)
            {
                contestFromDict.acquiredPrize = prize.Value;
            }
            else
            {
                Debug.LogError("Can`t load contest reward.");
            }
        }
    }

    /// <summary>
    /// First throws when no contest has LastContestID, for example while it is still -1.
    /// </summary>
    public List<Recipe> GetContestRecipes()
    {
        return loadedContests.First(p => p.ID == LastContestID).contestRecipes;
    }

    /// <summary>
    /// Reads the ModifyDish settings of the first random event whose name contains Yelper. The
    /// F_over, F_modComponents and F_modQualities values become true when they are above 0. If the
    /// event or action is missing, fixed defaults are returned.
    /// </summary>
    public RecipeModifiers GetYelperModifiers()
    {
        CsimEvent ev = randomEvents.FirstOrDefault(p => p.Name.Contains("Yelper"));
        if (ev != null)
        {
            if(ev.actions.Any(p => p.ActionName == "ModifyDish"))
            {
                CsimEventAction action = ev.actions.First(p => p.ActionName == "ModifyDish");
                float profit = action.GetFloatPropertyValue("F_profitModifier");
                float score = action.GetFloatPropertyValue("F_scoreModifier");
                float time = action.GetFloatPropertyValue("F_timeModifier");
                float fameS = action.GetFloatPropertyValue("F_fameModifierS");
                float fameF = action.GetFloatPropertyValue("F_fameModifierF");
                float tip = action.GetFloatPropertyValue("F_tipModifier");
                float quality = action.GetFloatPropertyValue("F_minQualityModifier");
                float over = action.GetFloatPropertyValue("F_over");
                float modQuality = action.GetFloatPropertyValue("F_modQualities");
                float modCompon = action.GetFloatPropertyValue("F_modComponents");

                return new RecipeModifiers(profit, score, time, fameS, fameF, tip, quality, over > 0, modCompon > 0, modQuality > 0, Recipes.OrderType.Standard);
            }
        }

        return new RecipeModifiers(1.2f, 1, 1, 1.66f, 1.66f, 1, 0.2f, true, true, false, Recipes.OrderType.Standard);
    }

    /// <summary>
    /// Compares ten fields with exact float equality; the order type is not compared.
    /// </summary>
    public bool CompareRecipeModifiers(RecipeModifiers a, RecipeModifiers b)
    {
        return a.fameModifierFail == b.fameModifierFail &&
            a.fameModifierSuccess == b.fameModifierSuccess &&
            a.minQualityModifier == b.minQualityModifier &&
            a.modifyComponentsQualities == b.modifyComponentsQualities &&
            a.modifyComponentsScore == b.modifyComponentsScore &&
            a.overtime == b.overtime &&
            a.profitModifier == b.profitModifier &&
            a.scoreModifier == b.scoreModifier &&
            a.timeModifier == b.timeModifier &&
            a.tipModifier == b.tipModifier;
    }

    /// <summary>
    /// Same lookup as the Yelper method, but for events whose name contains Gourmet, with its own
    /// defaults.
    /// </summary>
    public RecipeModifiers GetGourmetModifiers()
    {
        CsimEvent ev = randomEvents.FirstOrDefault(p => p.Name.Contains("Gourmet"));
        if (ev != null)
        {
            if (ev.actions.Any(p => p.ActionName == "ModifyDish"))
            {
                CsimEventAction action = ev.actions.First(p => p.ActionName == "ModifyDish");
                float profit = action.GetFloatPropertyValue("F_profitModifier");
                float score = action.GetFloatPropertyValue("F_scoreModifier");
                float time = action.GetFloatPropertyValue("F_timeModifier");
                float fameS = action.GetFloatPropertyValue("F_fameModifierS");
                float fameF = action.GetFloatPropertyValue("F_fameModifierF");
                float tip = action.GetFloatPropertyValue("F_tipModifier");
                float quality = action.GetFloatPropertyValue("F_minQualityModifier");
                float over = action.GetFloatPropertyValue("F_over");
                float modQuality = action.GetFloatPropertyValue("F_modQualities");
                float modCompon = action.GetFloatPropertyValue("F_modComponents");

                return new RecipeModifiers(profit, score, time, fameS, fameF, tip, quality, over > 0, modCompon > 0, modQuality > 0, Recipes.OrderType.Standard);
            }
        }

        return new RecipeModifiers(1, 1, 1, 3, 3, 1, 0, true, false, true, Recipes.OrderType.Standard);
    }

    /// <summary>
    /// Loads the prefab named by the ID from the rewards bundle and returns its Reward component,
    /// or null when the asset is missing.
    /// </summary>
    public static Reward GetRewardTemplate(int id)
    {
        var asset = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.REWARDS, id.ToString());
        if(asset != null)
        {
            return asset.GetComponent<Reward>();
        }

        return null;
    }

    /// <summary>
    /// Returns null when the player lacks the BuyProducts ability. Otherwise it instantiates the
    /// template, runs OnCreate and places the reward at the spawn point with no rotation.
    /// </summary>
    public Reward CreateReward(int rewardID, SpawnPoint spawnPoint)
    {
        if(!Player.Me.HasAbilityForSchool(PlayerActionAbility.BuyProducts))
        {
            return null;
        }

        Reward tempReward = GetRewardTemplate(rewardID);
        if (tempReward != null)
        {
            Reward rw = tempReward.GetInstance();
            if (rw != null)
            {
                rw.OnCreate(spawnPoint);
                rw.transform.position = spawnPoint.transform.position;
                rw.transform.rotation = Quaternion.identity;
                return rw;
            }
        }
       

        return null;
    }

    /// <summary>
    /// After setting the prize type, a non-rat reward with tickConestPrize records prizeLevel on
    /// contest id. The rat reward instead gives the rat contest Gold, but only if it has no prize
    /// yet. A non-rat reward with tickConestPrize false changes no contest.
    /// </summary>
    public Reward CreateReward(int rewardID, int id, SpawnPoint spawnPoint, int prizeLevel, bool tickConestPrize = true)
    {
        Reward _reward = CreateReward(rewardID, spawnPoint);
        if (_reward != null)
        {
            _reward.SetPrizeType(prizeLevel);
            if (rewardID != Constants.Me.contestInfos.ratRewardID && tickConestPrize == true)
            {
                GetContest(id).acquiredPrize = (PrizeType)prizeLevel;
            }
            else if (rewardID == Constants.Me.contestInfos.ratRewardID)
            {
                Contest ratContest = loadedContests.FirstOrDefault(s => s.rewardID == Constants.Me.contestInfos.ratRewardID);
                if (ratContest.acquiredPrize == PrizeType.None)
                {
                    ratContest.acquiredPrize = PrizeType.Gold;
                }
            }
            return _reward;
        }
        return null;
    }
}
