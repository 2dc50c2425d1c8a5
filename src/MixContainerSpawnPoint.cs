/// <summary>
/// Blocks any move checked against this point while IsMixerOn is set.
/// </summary>
public class MixContainerSpawnPoint : SpawnPoint
{
    public bool IsMixerOn { get; set; }

    protected override bool CheckMove(IMovable movable)
    {
        return !IsMixerOn;
    }
}
