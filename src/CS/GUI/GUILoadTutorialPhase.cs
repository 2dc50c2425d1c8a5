/*
 * Lists the tutorial saves that belong to the current play count as clickable entries, and loads
 * the one the player picks. Show runs the one-time Init and stores the back and hide callbacks.
 * ReloadElements then scans the save folder, parses each file name, keeps the matching entries,
 * sorts them by ID and spawns one element per entry, each wired to Select. Update handles joystick
 * accept and cancel, and keeps the scroll view following the elements. Hide and BackToPrevious
 * both deactivate the window and destroy the spawned elements along with their miniature textures.
 * They differ only in which stored callback they invoke.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUILoadTutorialPhase : GUIGenericWindow, IGUISingleInitWindow
    {
        /// <summary>
        /// Holds one save's display and load data. ID orders the list and builds the localization
        /// keys, path is the file path without its extension and is handed to LoadGame, and
        /// miniature is the texture that ClearElements destroys.
        /// </summary>
        public class TutorialPhaseData
        {
            public string TitleLocalizationKeyPrefix;
            public int ID;
            public string name;
            public string path;
            public Texture2D miniature;

            public TutorialPhaseData(string titleLocalizationKeyPrefix, int ID, string name, string path, Texture2D miniature = null)
            {
                this.TitleLocalizationKeyPrefix = titleLocalizationKeyPrefix;
                this.ID = ID;
                this.name = name;
                this.path = path;
                this.miniature = miniature;
            }
        }

        [SerializeField]
        GUILoadTutorialElement elementTemplate;
        [SerializeField]
        Transform contentParent;
        [SerializeField]
        Button loadButton;

        [SerializeField]
        GUIButtonGroup selectionController;
        [SerializeField]
        GUIJoystickScrollViewUpdater scrollTracker;
        
        /// <summary>
        /// Set only by Select, which runs when an element's ClickAction fires; Update and LoadGame
        /// both dereference it.
        /// </summary>
        GUILoadTutorialElement selectedElement;

        List<TutorialPhaseData> displayedSaves = new List<TutorialPhaseData>();
        List<GUILoadTutorialElement> spawnedElements = new List<GUILoadTutorialElement>();

        /// <summary>
        /// Assigned in InitView, so it stays null until Init has run on some instance.
        /// </summary>
        public static GUILoadTutorialPhase Me { get; private set; }

        /// <summary>
        /// Subclasses can override these two together with IsCurrentTutorialPlayCounter to list a
        /// different save folder with a different key prefix.
        /// </summary>
        protected virtual string TutorialSavePath => "/FD";
        protected virtual string TitleLocalizationKeyPrefix => "intercom_fdt_";

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                if (Game.Input.UIAccept.GetButtonDown())
                {
                    // When focus is on anything other than a spawned element, the first accept
                    // only moves focus to the last clicked element; an accept while focus is on an
                    // element loads the game.
                    if (!spawnedElements.Any(x => x.gameObject == UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject))
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(selectedElement.gameObject);
                    else
                        LoadGame();
                }
            }

            // Cancel is checked for every input device, not only while joystick control is on.
            if(Game.Input.UICancel.GetButtonDown())
            {
                BackToPrevious();
            }

            scrollTracker.Update(spawnedElements.Select(x => x.gameObject), false);
        }

        private void ReloadElements()
        {
            ClearElements();

            Game.SaveLoadManager.LoadSheet();
            displayedSaves = GetSavesToDisplay();
            // Newest ID first: IDs 2, 7 and 4 are displayed as 7, 4, 2.
            displayedSaves = displayedSaves.OrderByDescending(x => x.ID).ToList();

            for (int i = 0; i < displayedSaves.Count; i++)
            {
                // Copies each entry with its miniature, so the spawned elements hold the loaded
                // textures from GetSavesToDisplay and ClearElements can destroy them.
                InstantiateElement(new TutorialPhaseData(TitleLocalizationKeyPrefix, displayedSaves[i].ID, displayedSaves[i].name, displayedSaves[i].path, displayedSaves[i].miniature));
            }

            // Needs at least one spawned element, because the first one is indexed directly as the
            // group's initial selection.
            selectionController.InitDynamically(spawnedElements.Select(x => x.gameObject).ToList(), spawnedElements[0].gameObject, true);

            // Auto navigation is applied one frame later, once the freshly instantiated elements
            // have existed for a frame.
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                LanleTix.Extensions.SetAutoNavigation(spawnedElements.Select(x => x.GetComponent<Selectable>()).ToArray(), false, true);
            });
        }

        private void ClearElements()
        {
            foreach (var spawned in spawnedElements)
            {
                Destroy(spawned.gameObject);
                // Textures loaded by LoadSavesPic are destroyed together with their element, so
                // each reload starts from an empty set.
                Destroy(spawned.Data.miniature);
            }

            spawnedElements.Clear();
        }

        private List<TutorialPhaseData> GetSavesToDisplay()
        {
            string[] fileEntries = Game.SaveLoadManager.GetSaveFiles(TutorialSavePath);
            var displayedDatas = new List<TutorialPhaseData>();

            for (int i = 0; i < fileEntries.Length; i++)
            {
                // Example: a file named x_2_5.ext gives parts "x_2_5" and "ext", which rejoin to
                // "x_2_5" and split into "x", "2", "5". That is play count 2 and tutorial ID 5.
                string[] fileNameParts = Path.GetFileName(fileEntries[i]).Split('.');
                string filenameRaw = string.Join(".", fileNameParts.Take(fileNameParts.Length - 1).ToArray());
                var splitFilename = filenameRaw.Split('_');

                // Names with fewer than three '_'-separated parts are skipped; a name with no '.'
                // at all reduces to an empty string and is skipped here too.
                if (splitFilename.Length <= 2)
                    continue;

                // Only the last '.'-part of the full path is dropped, so dots in folder names
                // survive and the load path keeps its folder.
                string[] filePathParts = fileEntries[i].Split('.');
                string rawFilePath = string.Join(".", filePathParts.Take(filePathParts.Length - 1).ToArray());
                // int.Parse throws on a non-numeric part, which ends the whole scan.
                int tutorialPlayCounterID = int.Parse(splitFilename[1] /*tutorial play count*/);
                int tutorialID = int.Parse(splitFilename[2] /*tutorial id*/);

                if (!IsCurrentTutorialPlayCounter(tutorialPlayCounterID))
                    continue;

                displayedDatas.Add(new TutorialPhaseData(TitleLocalizationKeyPrefix, tutorialID, filenameRaw, rawFilePath, Game.SaveLoadManager.LoadSavesPic(rawFilePath)));
            }

            return displayedDatas;
        }

        /// <summary>
        /// Keeps only saves whose play counter equals the current playthrough count held by
        /// FirstPlayTutorial.
        /// </summary>
        protected virtual bool IsCurrentTutorialPlayCounter(int counter) => counter == FirstPlayTutorial.Me.CurrentPlayCount;

        private GUILoadTutorialElement InstantiateElement(TutorialPhaseData data)
        {
            GUILoadTutorialElement spawned = Instantiate(elementTemplate, contentParent);
            // Select is passed as the click callback, so clicking an element makes it the load
            // target.
            spawned.SetData(data, Select);
            spawnedElements.Add(spawned);

            return spawned;
        }

        private void Select(GUILoadTutorialElement element)
        {
            selectedElement = element;
        }

        public void LoadGame()
        {
            Hide();
            // selectedElement.Data can still be read after Hide destroys the element, because Data
            // is a plain C# property.
            LanleTix.Singleton<GameManager>.Me.LoadGame(selectedElement.Data.path, false);
        }

        public bool Initialized { get; set; } = false;
        public Action OnHide { get; set; }
        public Action OnBack { get; set; }

        public void Init()
        {
            // The guard makes InitView run at most once per instance, even though Show calls Init
            // every time.
            if (Initialized)
                return;

            Initialized = true;
            InitView();
        }

        protected void InitView()
        {
            Me = this;

            // Clearing listeners first leaves exactly one LoadGame listener if InitView ever runs
            // again.
            loadButton.onClick.RemoveAllListeners();
            loadButton.onClick.AddListener(LoadGame);
        }

        public void Show(Action onBack, Action onHide)
        {
            Init();

            gameObject.SetActive(true);
            OnBack = onBack;
            OnHide = onHide;
            // The callbacks are stored before the reload. Afterwards the first element gets focus,
            // which again assumes the list is not empty.
            ReloadElements();
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(spawnedElements[0].gameObject);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            ClearElements();
            OnHide?.Invoke();
        }

        public void BackToPrevious()
        {
            gameObject.SetActive(false);
            ClearElements();
            OnBack?.Invoke();
        }
    }
}
