/*
 * Defers spawn-point registration until its LeaderboardsItem has spawned.
 */
using Baking;

public class LeaderBoardModeRegisterToSpawnPoint : RegisterToSpawnPoint
{
    public override void Start()
    {
        LeaderboardsItem item = GetComponent<LeaderboardsItem>();
        if (item != null)
        {
            item.OnAfterSpawn += Register;
        }
    }
}
