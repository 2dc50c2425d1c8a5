/*
 * A singleton that holds frame-rate measurement state: current, minimum, maximum and average FPS,
 * a half-second measuring period, an accumulator and counter, and an integer buffer of readings
 * with a write index.
 */
using UnityEngine;

public class FPSMeasureManager : LanleTix.Singleton<FPSMeasureManager>
{
    private const float FpsMeasurePeriod = 0.5f;
    public int CurrentFps { get => _currentFps; }
    public bool ShowDebug;
    public int MinFps { get; private set; }
    public int MaxFps { get; private set; }
    public int AvgFps { get; private set; }
    public int AvgFrameRange = 60;
    private int _fpsAccumulator = 0;
    private float _fpsNextPeriod = 0;
    private int _fpsCounter = 0;
    private int _currentFps;
    private bool _canSetCustom = false;
    private int[] _fpsBuffer;
    private int _fpsBufferIndex;
    private Coroutine _waitForSeconds;
}
