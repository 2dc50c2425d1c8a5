/*
 * Repair marker that, while its Repairable is under repair, counts down an estimated repair time
 * as mm:ss. It also fills a progress circle from the object's condition and turns the timer toward
 * the player. The wrench bobs in an endless yoyo tween. The time is fetched from RepairMode on
 * each enable, so the repairable reference must be set before that.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EGUIRepairMarker : MonoBehaviour
{
    [SerializeField]
    private Image progressCircle;

    public int ID;

    public RawImage CompanyLogo;

    public GameObject Wrench;

    public GameObject TimerObject;

    public Vector3 TargetRisingPivot;

    public Text Timer;

    public float TimeToFullRepair = 240f;

    public Repairable repairable;

    public DestructibleBase destructibleBase;

    protected virtual void Start()
    {
        Wrench.transform.DOLocalMove(Wrench.transform.localPosition + TargetRisingPivot, 1f).SetLoops(-1, LoopType.Yoyo);
    }

    protected virtual void OnEnable()
    {
        TimeToFullRepair = RepairMode.Me.GetRepairTime(repairable.SelectedCompany, repairable);
    }

    protected virtual void Update()
    {
        if (repairable.DuringRepair)
        {
            UpdateTimer();
            RotateTowardsPlayer();
        }
    }

    private void RotateTowardsPlayer()
    {
        Vector3 toPlayer = Player.Me.transform.position - base.transform.position;
        // 57.29578 converts radians to degrees. Rotating about the down axis by atan2(z, x) turns
        // the timer in the horizontal plane toward the player.
        float y = Mathf.Atan2(toPlayer.z, toPlayer.x) * 57.29578f;
        TimerObject.transform.rotation = Quaternion.AngleAxis(y, Vector3.down);
    }

    private void UpdateTimer()
    {
        // Paused or locked frames neither redraw nor count down, so the timer freezes.
        if (GameManager.Paused || ActionsManager.Me.StandardActionsAreLocked)
        {
            return;
        }
        int minutes = (int)TimeToFullRepair / 60;
        int seconds = (int)TimeToFullRepair % 60;
        // Example: 125 s gives 02:05.
        Timer.text = ((minutes >= 10) ? minutes.ToString() : ("0" + minutes)) + ":" + ((seconds >= 10) ? seconds.ToString() : ("0" + seconds));
        progressCircle.fillAmount = destructibleBase.PercentageCondition;
        TimeToFullRepair -= Time.deltaTime;
    }

    public void SetRepairable(Repairable rep)
    {
        repairable = rep;
        destructibleBase = rep.destructibleBase;
    }

    [ContextMenu("Set ID")]
    public void SetIDFromBase()
    {
        if (destructibleBase != null)
        {
            ID = destructibleBase.ID;
        }
    }

    /// <summary>
    /// Editor helper: FindObjectsOfTypeAll also reaches inactive markers and prefab assets, and
    /// each copies its ID from its destructible.
    /// </summary>
    [ContextMenu("Set All IDs")]
    public void SetIdsAll()
    {
        foreach (EGUIRepairMarker eGUIRepairMarker in Resources.FindObjectsOfTypeAll<EGUIRepairMarker>())
        {
            eGUIRepairMarker.SetIDFromBase();
        }
    }
}
