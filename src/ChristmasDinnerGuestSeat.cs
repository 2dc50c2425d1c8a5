/*
 * Marks one dinner seat. On Awake it finds its child spawn point, registers with the guests
 * manager and hides its guest object until a guest is seated; it unregisters on destroy.
 */
using UnityEngine;
using LanleTix;

/// <summary>
/// Order 12 runs Awake after the guests manager's order 11, so that module is already registered
/// when this seat looks it up.
/// </summary>
[DefaultExecutionOrder(12)]
public class ChristmasDinnerGuestSeat : MonoBehaviour
{
    [SerializeField] private int id;
    public int ID => id;

    [SerializeField] private GameObject guestAttachedActiveGameObject;

    public SpawnPoint DinnerSpawnPoint { get; private set; }
    
    private ChristmasDinnerGuestsManager christmasDinnerGuestsManager;

    public void SetGuestIn()
    {
        guestAttachedActiveGameObject?.SetActive(true);
    }
    
    public void SetGuestOut()
    {
        guestAttachedActiveGameObject?.SetActive(false);
    }
    
    
    private void Awake()
    {
        DinnerSpawnPoint = GetComponentInChildren<SpawnPoint>();

        christmasDinnerGuestsManager = TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>();
        christmasDinnerGuestsManager?.RegisterChristmasDinnerSeat(this);

        SetGuestOut();
    }

    private void OnDestroy()
    {
        christmasDinnerGuestsManager?.UnregisterChristmasDinnerSeat(this);
    }
}
