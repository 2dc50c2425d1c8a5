/*
 * Runs a timed performance benchmark that moves the main camera along a chain of points and
 * records frame rate, CPU load and free memory. RunBenchmark arms it and resets the per-run state.
 * Each Update then advances the phase timer, moves the camera, adds one sample per counter and
 * spawns any due items. When a phase's time is up, NextPhase turns its samples into a PhaseResult.
 * After the last segment, EndBenchmark writes every result to a CSV file and opens the main menu.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using LanleTix;
using Debug = UnityEngine.Debug;

public class Benchmark : MonoBehaviour
{
    public float PhaseTime = 5;
    /// <summary>
    /// N points give N-1 phases, with phase i moving from point i to point i+1, so at least two
    /// points are needed.
    /// </summary>
    public List<Transform> CameraPoints;
    public List<SpawnItemInfo> SpawnItem;
    List<PhaseResult> PhaseResults;
    private Camera mainCamera; 
    public List<Behaviour> ComponentsToDisableOnStartBenchmark;
    private bool isActive = false;
    #region collect resolutions
    List<float> FpsSamples;
    List<float> CpuSamples;
    List<float> RamSamples;
    static bool RunOnSceneStart = false;
    /// <summary>
    /// LINQ Average, Max and Min throw on an empty list, and ClearFirstSample drops one sample
    /// first, so a phase must collect at least two samples.
    /// </summary>
    private float PhaseFpsAverange => FpsSamples.Average();
    private float PhaseFpsMax => FpsSamples.Max();
    private float PhaseFpsMin => FpsSamples.Min();

    private float PhaseCpuUsageAverange => CpuSamples.Average();
    private float PhaseCpuMax => CpuSamples.Max();
    private float PhaseCpuMin => CpuSamples.Min();

    /// <summary>
    /// Averages the Available MBytes counter, which is free physical memory in megabytes rather
    /// than memory in use.
    /// </summary>
    private float PhaseRamUsageAverange => RamSamples.Average();

    #endregion

    #region End benchmark
    /// <summary>
    /// Accumulated across phases and compared against each SpawnItemInfo.SpawnTime.
    /// </summary>
    float totalBenchmarkTime = 0;
    #endregion

    private void Start()
    {
        SetPerformaceCounters();
        SetCameraReferences();
    }

    private float phaseTimer = 0;
    private int currentPhase = 0;
    /// <summary>
    /// A phase can roll over inside RefreshPhaseTimer, so the camera is placed with the new phase
    /// index in the same frame. The sample taken afterwards goes into that phase's fresh lists.
    /// </summary>
    private void Update()
    {
        if (!isActive) return;

        RefreshPhaseTimer();
        CameraFollowPath();
        CollectSamples();
        CheckForSpawnItem();
    }

    private void SetCameraReferences()
    {
        mainCamera = Camera.main;
    }

    private void CameraFollowPath()
    {
        // Needed even though Update checks too: NextPhase may have ended the run this frame, when
        // CameraPoints[currentPhase + 1] would be out of range.
        if (!isActive) return;
        Transform point = CameraPoints[currentPhase];
        Transform firstPoint = CameraPoints[currentPhase + 1];

        // phaseTimer resets once it exceeds PhaseTime, so the modulo only keeps time in range. For
        // example, PhaseTime 5 and phaseTimer 2.5 give 0.5, placing the camera halfway between the
        // points.
        float time = phaseTimer % PhaseTime;
        float normalizeTime = time / PhaseTime;

        mainCamera.transform.position = Vector3.Lerp(point.position, firstPoint.position, normalizeTime);
        mainCamera.transform.rotation = Quaternion.Lerp(point.rotation, firstPoint.rotation, normalizeTime);
    }


    void SavePhaseResult()
    {
        ClearFirstSample();
        PhaseResults.Add(new PhaseResult(
            PhaseFpsAverange, PhaseFpsMax, PhaseFpsMin,
            PhaseCpuUsageAverange, PhaseCpuMax, PhaseCpuMin,
            PhaseRamUsageAverange));

        Debug.Log(GetSummaryMessage());
    }

    void ClearResourcesCounter()
    {
        FpsSamples = new List<float>();
        CpuSamples = new List<float>();
        RamSamples = new List<float>();
    }
    void ClearFirstSample()
    {
        FpsSamples.RemoveAt(0);
        CpuSamples.RemoveAt(0);
        RamSamples.RemoveAt(0);
    }

    /// <summary>
    /// Called after currentPhase was incremented, so currentPhase - 1 is the zero-based index of
    /// the finished phase; the first phase prints 0.
    /// </summary>
    private string GetSummaryMessage()
    {
        //The first is ignored!
        return (currentPhase - 1) + " benchmark phase has ended. Avg FPS: " + PhaseFpsAverange + " Avg. CPU usage: " + PhaseCpuUsageAverange + " Avg RAM usage: " + PhaseRamUsageAverange;
    }

    void CollectSamples()
    {
        FpsSamples.Add(GetFPS);
        CpuSamples.Add(GetCurrentCpuUsage());
        RamSamples.Add(GetCurrentRamUsage());
    }


    public void PrepareToRunBenchmark()
    {
        // The callback starts whichever Benchmark FindObjectOfType returns, not necessarily this
        // instance.
        LanleTix.Singleton<GameManager>.Me.StartBaseSandbox("BaseKitchen", () =>{FindObjectOfType<Benchmark>().RunBenchmark();});
    }

    public void RunBenchmark()
    {
        isActive = true;
        currentPhase = 0;

        phaseTimer = 0;
        PhaseResults = new List<PhaseResult>();

        ClearResourcesCounter();

        ComponentsToDisableOnStartBenchmark.ForEach(x => x.enabled = false);
    }
    void EndBenchmark()
    {
        isActive = false;
        SaveToCSV();
        LanleTix.Singleton<GameManager>.Me.OpenMainMenu();
    }

    void RefreshPhaseTimer()
    {
        phaseTimer += Time.unscaledDeltaTime;
        totalBenchmarkTime += Time.unscaledDeltaTime;
        if (phaseTimer > PhaseTime)
        {
            NextPhase();
        }
    }
    /// <summary>
    /// The finished phase is saved after the increment, because its log line relies on the new
    /// index, and the sample lists are replaced last. With three CameraPoints, the first phase
    /// leaves currentPhase at 1 (2 != 3). The second leaves it at 2 (3 == 3), which ends the run
    /// with two results.
    /// </summary>
    void NextPhase()
    {
        phaseTimer = 0;
        currentPhase++;
        SavePhaseResult();
        if ((currentPhase + 1) == CameraPoints.Count) EndBenchmark();
        ClearResourcesCounter();
    }
    bool ShouldEndBenchmark()
    {
        return (currentPhase + 1) == CameraPoints.Count;
    }


    void SaveToCSV()
    {
        string csvString = string.Empty;
        csvString += "ID " + PhaseResult.GetInformationOrderList(',') + QualityManager.CurrentQualityPreset.QualityType.ToString() + System.Environment.NewLine;

        for (int i = 0; i < PhaseResults.Count; i++)
        {
            csvString += i + "," + PhaseResults[i].ToString();
        }
        // Built from day of month, hour, minute and second. The relative path resolves against the
        // current working directory, and a file with the same name is overwritten.
        string name = "BenchmarkResult_" + System.DateTime.Now.Date.Day+ "-" + System.DateTime.Now.Hour + "-"+System.DateTime.Now.Minute + "-" + System.DateTime.Now.Second + ".csv";
        System.IO.File.WriteAllText(@"" + name, csvString);
    }

    void CheckForSpawnItem()
    {
        List<SpawnItemInfo> ToSpawnItems = new List<SpawnItemInfo>();
        for (int i = 0; i < SpawnItem.Count; i++)
        {
            if(!SpawnItem[i].WasSpawned)
            {

                if (SpawnItem[i].SpawnTime < totalBenchmarkTime)
                    ToSpawnItems.Add(SpawnItem[i]);
            }
        }
        if (ToSpawnItems.Count > 0) SpawnItems(ToSpawnItems);
    }

    void SpawnItems(List<SpawnItemInfo> toSpawn)
    {
        for (int i = 0; i < toSpawn.Count; i++)
        {
            SpawnItemInfo info = toSpawn[i];
            if(info.CustomGameObject != null)
            Instantiate(info.CustomGameObject, info.SpawnPlace.position, info.SpawnPlace.rotation);
            // Flagged even when CustomGameObject is null, so each entry is handled only once.
            info.WasSpawned = true;
        }


    }
    #region Performance Counters

    public float GetFPS => Singleton<FPSMeasureManager>.Me.CurrentFps;

    /// <summary>
    /// Processor time averaged across all cores, as a percentage from 0 to 100.
    /// </summary>
    public float GetCurrentCpuUsage() => cpuUsage.NextValue();

    public float GetCurrentRamUsage()
    {
        return ramUsage.NextValue();
    }
    /// <summary>
    /// NextValue on a rate counter such as % Processor Time returns 0 on its first call, and that
    /// first sample of the first phase is dropped by ClearFirstSample.
    /// </summary>
    PerformanceCounter cpuUsage;
    PerformanceCounter ramUsage;
    void SetPerformaceCounters()
    {

        cpuUsage = new PerformanceCounter("Processor", "% Processor Time", "_Total");
        ramUsage = new PerformanceCounter("Memory", "Available MBytes");
    }

    #endregion
}
