using System.Collections.Generic;
using Initialization;
using System;
using LanleTix;

public class LeaderboardsService : IInitializable
{
    private const string CONFIGURATION_ASSET_BUNDLES_GROUP_NAME = "configuration";

    /// <summary>
    /// 초기화되었는가?
    /// </summary>
    public bool Initialized { get; private set; }

    /// <summary>
    /// 현재 세션에 대한 세션 데이터.
    /// </summary>
    public LeaderboardsSessionData SessionData { get; private set; }

    public LeaderboardsService()
    {
        SessionData = new LeaderboardsSessionData();
    }

    /// <summary>
    /// Nothing is loaded here. The flag is set and the callback runs at once, and a null callback
    /// is allowed.
    /// </summary>
    public void Initialize(System.Action initialized)
    {
        Initialized = true;
        initialized?.Invoke();
    }

    public void Deinitialize()
    {
        Initialized = false;
    }
}

/// <summary>
/// 현재 리더보드 세션에 대한 세션 데이터.
/// </summary>
public class LeaderboardsSessionData
{

    /// <summary>
    /// 현재 세션에서 사용중이었던 스킬의 ID 저장 Collection.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<int> UsedPerksIDCollection => usedPerksIDCollection;
    private List<int> usedPerksIDCollection = new List<int>();

    /// <summary>
    /// 현재 세션에서 사용된 스킬들의 활성여부를 제거합니다.
    /// </summary>
    public void ClearUsedPerksIDCollection()
    {
        usedPerksIDCollection.Clear();
    }
    
    /// <summary>
    /// 현재 스킬 시스템 상 활성화되어있는 모든 스킬의 ID를
    /// Collection에 저장합니다.
    /// [잠긴 스킬은 캐싱하지 않습니다.]
    /// </summary>
    public void CacheSessionUsedPerks()
    {
        // Clearing first keeps repeated calls from piling up duplicate IDs.
        ClearUsedPerksIDCollection();
        TemporalSingleton<SkillSystem>.Me.GetAllUnlockedPerks().ForEach(
            (basicPerk) => { usedPerksIDCollection.Add(basicPerk.ID); }
        );
    }

    /// <summary>
    /// 세션에서 사용된 기술은 무조건적으로 언락하는 함수
    /// </summary>
    public void UnlockSessionUsedPerks()
    {
        // Every cached ID is unlocked whatever its current state, and an empty cache unlocks
        // nothing.
        foreach (var perk in TemporalSingleton<SkillSystem>.Me.GetAllPerks())
        {
            if(usedPerksIDCollection.Contains(perk.ID))
            {
                perk.ForceSetUnlock(true);
            }
        }
    }
}
