/*
 * One guest's notification card, showing the guest's face, preferred product and served dish
 * sprite, plus a checkmark. The factory instantiates the template, sets the ID and sprites and
 * hides the card. Awake registers the card with the notification manager and remembers the
 * template's dish sprite. Start schedules the reveal after a randomized delay, which shows the
 * card, plays a random sound and triggers the animator.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using static LanleTix.Extensions;
using Random = UnityEngine.Random;

public class ChristmasDinnerNotificationUI: MonoBehaviour
{
    [SerializeField] private Image christmasDinnerGuestFace;
    [SerializeField] private Image christmasDinnerGuestPreference;
    [SerializeField] private Image christmasDinnerDish;
    
    [SerializeField] private Image christmasDinnerCheckmark;
    [SerializeField] private Animator christmasDinnerNotificationAnimator;

    /// <summary>
    /// Hashed once per instance so SetTrigger does not hash the string on every call.
    /// </summary>
    private readonly int ChristmasDinnerNotificationHash = Animator.StringToHash("Play");

    /// <summary>
    /// Captured in Awake, before any dish sprite is set, so SetDefaultChristmasDinnerDish restores
    /// the template's look.
    /// </summary>
    private Sprite defaultDishSprite;

    public int ID { get; private set; }
    
    private ChristmasDinnerNotificationUIManager christmasDinnerNotificationUIManager;

    public void SetChristmasDinnerGuestFace(Sprite sprite)
    {
        christmasDinnerGuestFace.sprite = sprite;
    }

    public void SetChristmasDinnerGuestPreference(Sprite sprite)
    {
        christmasDinnerGuestPreference.sprite = sprite;
    }

    public void SetChristmasDinnerDish(Sprite sprite)
    {
        christmasDinnerDish.sprite = sprite;
    }

    public void SetDefaultChristmasDinnerDish()
    {
        christmasDinnerDish.sprite = defaultDishSprite;
    }
    
    public void SetChristmasDinnerCheckmarkActive(bool value)
    {
        christmasDinnerCheckmark.enabled = value;
    }

    public void SetChristmasDinnerNotificationVisible(bool value)
    {
        christmasDinnerGuestFace.gameObject.SetActive(value);
        // The preference image is hidden through its parent object, so the whole parent group
        // shows or hides with it.
        christmasDinnerGuestPreference.transform.parent.gameObject.SetActive(value);
        christmasDinnerDish.gameObject.SetActive(value);
    }

    public void SetChristmasDinnerNotificationID(int id)
    {
        ID = id;
    }

    private void Awake()
    {
        christmasDinnerNotificationUIManager =
            TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules.Get<ChristmasDinnerNotificationUIManager>();
        
        christmasDinnerNotificationUIManager?.RegisterChristmasDinnerNotification(this);

        defaultDishSprite = christmasDinnerDish.sprite;
    }

    /// <summary>
    /// Start comes after the factory has hidden the card, so the card stays hidden until the delay
    /// ends.
    /// </summary>
    private void Start()
    {
        Game.Coroutines.StartWaitForSeconds(PlayNotificationUIAnimationSequence, GetDelayTime());
    }

    private void PlayNotificationUIAnimationSequence()
    {
        SetChristmasDinnerNotificationVisible(true);
        PlaySoundOnAppear();
        
        christmasDinnerNotificationAnimator?.SetTrigger(ChristmasDinnerNotificationHash);
    }

    private void PlaySoundOnAppear()
    {
        var sounds = ChristmasDinnerConfigurationData.Instance.ChristmasDinnerNotificationSoundsNames;
        var soundName = sounds.RandomElement();

        MasterAudio.PlaySound(soundName);
    }

    /// <summary>
    /// Example: a base delay of 0.5 and a random spread of 0.3 give a delay between 0.5 and about
    /// 0.8 seconds.
    /// </summary>
    private float GetDelayTime()
    {
        var christmasDinnerConfigurationData = ChristmasDinnerConfigurationData.Instance;
        
        var baseDelay = christmasDinnerConfigurationData.NotificationAnimationAtStartDelay;
        var random = christmasDinnerConfigurationData.NotificationAnimationAtShowDelay;

        var delay = baseDelay + Random.Range(0, random);

        return delay;
    }

    internal class Factory
    {
        public static ChristmasDinnerNotificationUI Create(Transform parent, int id, Sprite face, Sprite preference)
        {
            // For an active template, Instantiate runs Awake at once, so the card is registered
            // and has captured its default dish sprite before the setters below run.
            var newChristmasDinnerNotificationUI = Instantiate(
                ChristmasDinnerConfigurationData.Instance.NotificationTemplate, parent);

            newChristmasDinnerNotificationUI.SetChristmasDinnerNotificationID(id);
            newChristmasDinnerNotificationUI.SetChristmasDinnerGuestFace(face);
            newChristmasDinnerNotificationUI.SetChristmasDinnerGuestPreference(preference);
            newChristmasDinnerNotificationUI.SetChristmasDinnerNotificationVisible(false);
            
            return newChristmasDinnerNotificationUI;
        }

    }
}
