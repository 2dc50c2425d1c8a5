/*
 * Takes a snapshot of the current QualityManager preset as an analytics event. It records the
 * preset type and each separate setting, plus the game version. Only the parameterless Initialize
 * works; Initialize(object) throws. Send reuses the snapshot, so settings changed after Initialize
 * are not reported until Initialize runs again.
 */
using System;
using System.Collections.Generic;

public class QualitySettingsEvent : AnalyticsEvent, IAnalyticsEvent
{
    private AnalyticsEventData eventData;

    public void Initialize()
    {
        QualityPreset preset = QualityManager.CurrentQualityPreset;

        // The preset type is cast to int, so the event carries the enum's numeric value rather
        // than its name. The other settings are boxed as they are.
        eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "QualitySettingsEvent",
            DeltaDNAKey = "qualitySettingsEvent",

            Data = new Dictionary<string[], object[]>()
            {
                { new string[] { "quality_preset", "qualityPreset" }, new object[] { (int)preset.QualityType } },
                { new string[] { "quality_antialiasing", "qualityAntialiasing" }, new object[] { preset.Antialiasing } },
                { new string[] { "quality_ambient_occlusion", "qualityAmbientOcclusion" }, new object[] { preset.AmbientOcclusion } },
                { new string[] { "quality_screen_space_reflection", "qualityScreenSpaceReflection" }, new object[] { preset.ScreenSpaceReflection } },
                { new string[] { "quality_bloom", "qualityBloom" }, new object[] { preset.Bloom } },
                { new string[] { "quality_anisotropic_filtering", "qualityAnisotropicFiltering" }, new object[] { preset.AnisotropicFiltering } },
                { new string[] { "quality_shadows", "qualityShadows" }, new object[] { preset.Shadows } },
                { new string[] { "quality_vertical_synchronization", "qualityVerticalSynchronization" }, new object[] { preset.VerticalSynchronization } },
                { new string[] { "quality_effects", "qualityEffects" }, new object[] { preset.Effects } },

                { new string[] { "game_version", "gameVersion" }, new object[] { VersionCheck.Version } }
            }
        };
    }

    public void Initialize(object value)
    {
        throw new NotSupportedException();
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
