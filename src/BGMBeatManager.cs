// BGMBeatManager: finds beats in the playing music from the spectrum BGMDataManager samples each
// frame and sends BeatOnKick (low band), BeatOnSnare (middle band), BeatOnHitHat (high band) and
// BeatOnEnergy (whole spectrum). A beat is a band whose energy jumps well above its average over
// about the last second; each type fires at most every MIN_BEAT_INTERVAL seconds.
using UnityEngine;

public class BGMBeatManager : MonoBehaviour
{
    public enum beatType
    {
        None,
        kick,
        snare,
        hithat,
        energy,
    }

    private const int HISTORY_LENGTH = 43;
    private const float BEAT_RATIO = 1.5f;
    private const float MIN_ENERGY = 0.0001f;
    private const float MIN_BEAT_INTERVAL = 0.2f;

    private static BGMBeatManager instance;

    private static readonly beatType[] BEAT_TYPES = { beatType.kick, beatType.snare, beatType.hithat, beatType.energy };
    private static readonly EventSignal[] BEAT_SIGNALS = { EventSignal.BeatOnKick, EventSignal.BeatOnSnare, EventSignal.BeatOnHitHat, EventSignal.BeatOnEnergy };

    private float[][] history = new float[BEAT_TYPES.Length][];
    private int historyCount = 0;
    private int historyIndex = 0;
    private float[] lastBeatTime = new float[BEAT_TYPES.Length];

    /// <summary>
    /// Made on first use on its own object, which survives scene loads.
    /// </summary>
    public static BGMBeatManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("BGMBeatManager").AddComponent<BGMBeatManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    void Awake()
    {
        for (int i = 0; i < history.Length; i++)
        {
            history[i] = new float[HISTORY_LENGTH];
            lastBeatTime[i] = -MIN_BEAT_INTERVAL;
        }
    }

    void Update()
    {
        float[] spectrum = BGMDataManager.GetInstance().SimpleDatas;
        if (spectrum == null || spectrum.Length < 4)
        {
            return;
        }

        // Bands: kick up to 1/16 of the spectrum, snare up to 1/4, hi-hat the rest.
        int kickEnd = Mathf.Max(1, spectrum.Length / 16);
        int snareEnd = Mathf.Max(kickEnd + 1, spectrum.Length / 4);
        for (int i = 0; i < BEAT_TYPES.Length; i++)
        {
            float energy;
            switch (BEAT_TYPES[i])
            {
                case beatType.kick:
                    energy = BandEnergy(spectrum, 0, kickEnd);
                    break;
                case beatType.snare:
                    energy = BandEnergy(spectrum, kickEnd, snareEnd);
                    break;
                case beatType.hithat:
                    energy = BandEnergy(spectrum, snareEnd, spectrum.Length);
                    break;
                default:
                    energy = BandEnergy(spectrum, 0, spectrum.Length);
                    break;
            }

            if (historyCount == HISTORY_LENGTH && energy > MIN_ENERGY
                && energy > Average(history[i]) * BEAT_RATIO
                && Time.time - lastBeatTime[i] >= MIN_BEAT_INTERVAL)
            {
                lastBeatTime[i] = Time.time;
                Singleton<EventManager>.GetInstance().SendEvent(BEAT_SIGNALS[i]);
            }
            history[i][historyIndex] = energy;
        }
        historyIndex = (historyIndex + 1) % HISTORY_LENGTH;
        historyCount = Mathf.Min(historyCount + 1, HISTORY_LENGTH);
    }

    private static float BandEnergy(float[] spectrum, int from, int to)
    {
        float sum = 0;
        for (int i = from; i < to; i++)
        {
            sum += spectrum[i] * spectrum[i];
        }
        return to > from ? sum / (to - from) : 0;
    }

    private static float Average(float[] values)
    {
        float sum = 0;
        for (int i = 0; i < values.Length; i++)
        {
            sum += values[i];
        }
        return sum / values.Length;
    }
}
