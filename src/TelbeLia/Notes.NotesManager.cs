/*
 * Turns a song's note chart into the timed events that drive display and input recognition. Awake
 * registers the singleton, creates scoring parameters that boosters may alter, and calls
 * readNotes, which parses the chart JSON, loads beats and hands off to dealWithJsonData. That
 * method derives timing windows from bpm, then runs each move through preDealData, calcDuration,
 * initCreatorJson and loadGestureSample in that order, because each step reads fields the one
 * before filled in. The two resulting time-keyed lists of hint JSON go to the circle-effect and
 * recognizer creators, which checkTime and seekTime then advance with playback time.
 */
namespace TelbeLia
{
    using JalveVia;
    using JalveVia.Mobile;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class NoteInfo
    {
        public float bpm;
        public int offset;
        public int delay;
        public int coachTime;
        public int grid;
        public int firstbeat;
        public int cuttime;
        public string coachPos;
        public string posfix;
        public float preshowtime;
        public MoveInfo[] moves;
    }

    [Serializable]
    public class MoveInfo
    {
        public string name;
        public int start;
        public int end;
        public int count;
        public int type;
        public int rotation;
        public int vertical;
        public int horizontal;
        public int[] yeah;
        public int[] duration;
        public int[] timepoints;
        public string[] position;
        public string[] ani;
    }

    [Serializable]
    public class MoveHintInfo
    {
        public int moveId;
        public int start;
        public int end;
        public int type;
        public string name;
        public string position;
        public int duration;
        public int vertical;
        public int horizontal;
        public int rotation;
        public int yeah;
        public int timepoint;
        public float anisum;
    }

    public class ScoringParams
    {
        public float BaseScoreMultiply = 1f;
        public float MaxHpValue = 100f;
        public float MaxHpMultiply = 1f;
        public float HpAddMultiply = 1f;
        public float HpReduceMultiply = 1f;
        public float GestureBase;
        public float GestureWeight = 0.7f;
        public float GestureMultiply = 1f;
        public float GestureTimeBase;
        public float GestureTimeWeight = 0.3f;
        public float GestureTimeMultiply = 1f;
        public float TapTimeMultiply = 1f;
        public float SwipeTimeMultiply = 1f;
        public float SwipeAngleRange = 60f;
        public float PerfectScoreAddition;
        public float FeverTimeAddition;
        public float OffsetRatio = 1f;
        public int AllcomboPreTime = 3000;
        public float EasyFever = 2.5f;
        public float NormalFever = 3.2f;
        public float HardFever = 4f;
    }

    public class NotesManager : MonoBehaviour
    {
        /// <summary>
        /// Half-width in ms of a hit's timing window, equal to OffsetRatio beats; for example 500
        /// at 120 bpm with ratio 1.
        /// </summary>
        [HideInInspector]
        public int m_offset;
        /// <summary>
        /// One beat in ms, independent of OffsetRatio.
        /// </summary>
        [HideInInspector]
        public int m_offset2;
        /// <summary>
        /// Lead time in ms before a hit, set from preshowtime beats in dealWithJsonData; the
        /// initializer value holds only until then.
        /// </summary>
        [HideInInspector]
        public int m_clickPreEffectTime = 0x3e8;
        [HideInInspector]
        public float m_bpm;
        [HideInInspector]
        public int m_delay;
        [HideInInspector]
        public int m_grid;
        [HideInInspector]
        public int m_firstBeat;
        [HideInInspector]
        public int m_totalNotes;
        [HideInInspector]
        public Vector2 m_posOffset;
        /// <summary>
        /// Per-note fever amount for the chosen difficulty; it keeps its current value when the
        /// sub-field is not easy, normal or hard, or when the chart has no notes.
        /// </summary>
        [HideInInspector]
        public float feverBase = 1f;
        /// <summary>
        /// Makes the all-combo check event go out at most once per chart; readNotes clears it.
        /// </summary>
        [HideInInspector]
        public bool allComboChecked;
        public MoveCreator m_moveCreator;
        public CircleEffectCreator m_ceCreator;
        public RecognizerCreator m_recognizerCreator;
        private NoteInfo m_notes;
        private ScoringParams scoreParams;
        /// <summary>
        /// Each hint built takes the current value as its moveId and then increments it, so hints
        /// get consecutive ids in build order.
        /// </summary>
        private int m_moveIdGenerator;
        private static NotesManager instance;
        /// <summary>
        /// Pairs of hit time and hint JSON, one per click or direction hit and one per other move,
        /// handed to the circle-effect creator.
        /// </summary>
        private List<KeyValuePair<int, string>> m_clickpoints = new List<KeyValuePair<int, string>>();
        /// <summary>
        /// The same hints keyed earlier by the timing window, handed to the recognizer creator so
        /// recognition starts before the hit time.
        /// </summary>
        private List<KeyValuePair<int, string>> m_jsrecognizes = new List<KeyValuePair<int, string>>();

        private void Awake()
        {
            // The booster sees scoreParams before any chart is read, so any change it makes to
            // OffsetRatio, the time multiplies or the fever factors is already in place when
            // dealWithJsonData uses them.
            instance = this;
            this.scoreParams = new ScoringParams();
            BoosterManager.GetInstance().TriggerEvent(BuffTriggerEvent.GameStart, this.scoreParams);
            this.readNotes(null);
        }

        /// <summary>
        /// Click and direction moves get one beat in ms per hit, e.g. 60000 / 120 bpm = 500. Other
        /// moves store end minus start in element 0 only, and any later elements stay 0. It needs
        /// m_bpm and move.count, so it must run after dealWithJsonData sets bpm and after
        /// preDealData sets count.
        /// </summary>
        private void calcDuration(MoveInfo move)
        {
            int start = move.start;
            int end = move.end;
            int movetype = move.type;
            int count = move.count;
            int[] numArray = new int[count];
            if (MoveTypeHelper.isClick(movetype) || MoveTypeHelper.isDirection(movetype))
            {
                for (int i = 0; i < count; i++)
                {
                    numArray[i] = (int) (60000f / this.m_bpm);
                }
            }
            else
            {
                numArray[0] = end - start;
            }
            move.duration = new int[count];
            for (int j = 0; j < count; j++)
            {
                move.duration[j] = numArray[j];
            }
        }

        public int attachToBeatPoint(int time)
        {
            return time;
        }

        /// <summary>
        /// Both creators advance to the current time. With totalTime 120000 and AllcomboPreTime
        /// 3000, the all-combo event fires on the first call past 117000 and not again until
        /// readNotes resets the flag.
        /// </summary>
        public void checkTime(int videotime, int totalTime)
        {
            this.m_ceCreator.checkTime(videotime);
            this.m_recognizerCreator.checkTime(videotime);
            if (((totalTime - videotime) < this.Params.AllcomboPreTime) && !this.allComboChecked)
            {
                this.allComboChecked = true;
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.TouchAllComboCheck, null, false);
            }
        }

        private void dealWithJsonData(NoteInfo info)
        {
            // The coach time default is applied only together with a missing coach position; a
            // chart that gives a position keeps its own coach time.
            if (info.coachPos == null)
            {
                info.coachPos = "(0,0)";
                info.coachTime = 0x7d0;
            }
            if (info.posfix == null)
            {
                info.posfix = "(0,0)";
            }
            // Window and beat lengths in ms come from bpm: at 120 bpm with OffsetRatio 1 both are
            // 500, and a ratio of 0.8 would make m_offset 400.
            this.m_offset = (int) ((this.scoreParams.OffsetRatio * 60000f) / info.bpm);
            this.m_offset2 = (int) (60000f / info.bpm);
            this.m_bpm = info.bpm;
            float preshowtime = info.preshowtime;
            // A preshowtime of 0, which is also what a missing JSON field yields, is replaced by
            // 2.5 beats; at 120 bpm the lead time then becomes 2.5 * 60000 / 120 = 1250 ms.
            if (preshowtime == 0f)
            {
                preshowtime = 2.5f;
                info.preshowtime = preshowtime;
            }
            this.m_clickPreEffectTime = (int) ((preshowtime * 60000f) / this.m_bpm);
            // Delay and grid must be set before the move loop, since preDealData shifts every time
            // by m_delay and converts grid cells with m_grid.
            this.m_delay = info.delay;
            this.m_grid = info.grid;
            // Reads the first beat that readNotes loaded through ReadBeats just before this call.
            this.m_firstBeat = Singleton<BeatsManager>.GetInstance().GetFirstBeat();
            this.m_posOffset = Vector2.zero;
            this.m_posOffset = BasicFunc.parsePosition(info.posfix);
            // Both lists are cleared so that reloading a chart does not keep entries from the
            // previous one.
            this.m_clickpoints.Clear();
            this.m_jsrecognizes.Clear();
            if (info.moves != null)
            {
                for (int i = 0; i < info.moves.Length; i++)
                {
                    MoveInfo move = info.moves[i];
                    this.preDealData(move);
                    this.calcDuration(move);
                    this.initCreatorJson(move);
                    this.loadGestureSample(move);
                }
            }
            // The lists are handed over in build order, move by move and hit by hit, without
            // sorting.
            this.m_ceCreator.setTimedJson(this.m_clickpoints);
            this.m_recognizerCreator.setTimedJson(this.m_jsrecognizes);
            // The total counts display entries, so a click move with three timepoints adds three
            // and a gesture adds one.
            this.m_totalNotes = this.m_clickpoints.Count;
            // Fever per note spreads a fixed budget over the chart: on hard with HardFever 4 and
            // 200 notes, 100 * 4 / 200 = 2.
            if ((this.m_totalNotes > 0) && (NavigationController.GetInstance().SongSubField != null))
            {
                switch (NavigationController.GetInstance().SongSubField)
                {
                    case "easy":
                        this.feverBase = (100f * this.scoreParams.EasyFever) / ((float) this.m_totalNotes);
                        break;

                    case "normal":
                        this.feverBase = (100f * this.scoreParams.NormalFever) / ((float) this.m_totalNotes);
                        break;

                    case "hard":
                        this.feverBase = (100f * this.scoreParams.HardFever) / ((float) this.m_totalNotes);
                        break;
                }
            }
        }

        public static NotesManager getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Click and direction moves yield one hint per timepoint. Each hint is added twice with
        /// identical JSON and moveId: once at the hit time for display, and once at the hit time
        /// minus the scaled window for recognition, e.g. 10000 - (int)(500 * 1.2) = 9400 for a tap.
        /// Other moves yield one hint from index 0, keyed at start and at start minus the unscaled
        /// window.
        /// </summary>
        private void initCreatorJson(MoveInfo move)
        {
            int start = move.start;
            int type = move.type;
            if (MoveTypeHelper.isClick(type) || MoveTypeHelper.isDirection(type))
            {
                for (int i = 0; i < move.count; i++)
                {
                    float offsetMultiply = 1f;
                    if (MoveTypeHelper.isClick(type))
                    {
                        offsetMultiply = this.scoreParams.TapTimeMultiply;
                    }
                    else
                    {
                        offsetMultiply = this.scoreParams.SwipeTimeMultiply;
                    }
                    MoveHintInfo info = this.makeMoveHint(move, i, true, offsetMultiply);
                    KeyValuePair<int, string> item = new KeyValuePair<int, string>(move.timepoints[i], JsonUtility.ToJson(info));
                    this.m_clickpoints.Add(item);
                    KeyValuePair<int, string> pair = new KeyValuePair<int, string>(move.timepoints[i] - ((int) (this.m_offset * offsetMultiply)), JsonUtility.ToJson(info));
                    this.m_jsrecognizes.Add(pair);
                }
            }
            else
            {
                MoveHintInfo info2 = this.makeMoveHint(move, 0, false);
                KeyValuePair<int, string> pair3 = new KeyValuePair<int, string>(start, JsonUtility.ToJson(info2));
                this.m_clickpoints.Add(pair3);
                KeyValuePair<int, string> pair4 = new KeyValuePair<int, string>(start - this.m_offset, JsonUtility.ToJson(info2));
                this.m_jsrecognizes.Add(pair4);
            }
        }

        /// <summary>
        /// Copies the move fields for one hit; position, duration and yeah must each have an
        /// element at index. For click and direction hits, start and end become the window around
        /// the timepoint, e.g. timepoint 10000 with offset 500 and multiply 1 gives 9500 to 10500.
        /// Other moves keep their delay-shifted start and end and leave timepoint at 0.
        /// </summary>
        private MoveHintInfo makeMoveHint(MoveInfo move, int index, bool isClickOrDir, float offsetMultiply = 1f)
        {
            MoveHintInfo info = new MoveHintInfo();
            info.moveId = this.m_moveIdGenerator;
            info.start = move.start;
            info.end = move.end;
            info.type = move.type;
            info.name = move.name;
            info.position = move.position[index];
            info.duration = move.duration[index];
            info.vertical = move.vertical;
            info.horizontal = move.horizontal;
            info.rotation = move.rotation;
            info.yeah = move.yeah[index];
            if (isClickOrDir)
            {
                info.timepoint = move.timepoints[index];
                info.start = move.timepoints[index] - ((int) (this.m_offset * offsetMultiply));
                info.end = move.timepoints[index] + ((int) (this.m_offset * offsetMultiply));
            }
            this.m_moveIdGenerator++;
            return info;
        }

        private void loadGestureSample(MoveInfo move)
        {
            string name = move.name;
            int movetype = move.type;
            // Each gesture's sample loads at most once per chart, since readNotes clears the
            // sample set before the moves are processed.
            if (MoveTypeHelper.isGesture(movetype) && !Singleton<GestureSamples>.GetInstance().containsSamples(name))
            {
                string songGestureSamplePath = TouchSongData.GetInstance().getSongGestureSamplePath(name);
                TextAsset asset = Singleton<ResourceManager>.GetInstance().LoadResource<TextAsset>(songGestureSamplePath);
                Singleton<GestureSamples>.GetInstance().addSample(asset, name);
            }
        }

        /// <summary>
        /// The path comes from the current song ID and difficulty sub-field through TouchSongData.
        /// </summary>
        public TextAsset loadNotes()
        {
            string songID = NavigationController.GetInstance().SongID;
            string songSubField = NavigationController.GetInstance().SongSubField;
            return Singleton<ResourceManager>.GetInstance().LoadResource<TextAsset>(TouchSongData.GetInstance().getNotePath(songID, songSubField));
        }

        private void preDealData(MoveInfo move)
        {
            // A move named move_00 has its type forced to 9 before any classification below, so
            // the later steps treat it by that value.
            if (move.name == "move_00")
            {
                move.type = 9;
            }
            else if (move.name == "move_01")
            {
                // For move_01 the rotation derives from the original type, e.g. type 3 gives (3 -
                // 1) * -45 = -90, and both flip flags are cleared.
                move.rotation = (move.type - 1) * -45;
                move.vertical = 0;
                move.horizontal = 0;
            }
            // The hit count is the number of timepoints, or 1 when there are none; the later steps
            // size and index arrays by it.
            if ((move.timepoints != null) && (move.timepoints.Length > 0))
            {
                move.count = move.timepoints.Length;
            }
            else
            {
                move.count = 1;
            }
            // A flip flag of 1 becomes 180, and every other value is kept as it is.
            if (move.vertical == 1)
            {
                move.vertical = 180;
            }
            if (move.horizontal == 1)
            {
                move.horizontal = 180;
            }
            // When yeah values are missing, each hit gets 0, in an array sized to count so
            // makeMoveHint can index it.
            if (move.yeah == null)
            {
                move.yeah = new int[move.count];
                for (int j = 0; j < move.count; j++)
                {
                    move.yeah[j] = 0;
                }
            }
            // All chart times are shifted by the delay before hints are built; timepoints are
            // shifted only for click and direction moves, since only those moves use them.
            move.start += this.m_delay;
            move.end += this.m_delay;
            int type = move.type;
            if (MoveTypeHelper.isClick(type) || MoveTypeHelper.isDirection(type))
            {
                for (int k = 0; k < move.count; k++)
                {
                    // If the timepoints array is null or cannot serve index k, the exception is
                    // logged with the index and the move start, and the loop moves on.
                    try
                    {
                        move.timepoints[k] += this.m_delay;
                    }
                    catch (Exception)
                    {
                        Debug.LogError(k + " , " + move.start);
                    }
                }
            }
            for (int i = 0; i < move.count; i++)
            {
                string str = move.position[i];
                // Positions not written as coordinates are grid cells, with the tens digit as
                // column and the units digit as row. With grid 40 the shifts are 1 - 8 = -7 and 1
                // - 5 = -4, so cell "35" becomes column -4 and row 1, giving "(-160,40)".
                // int.Parse throws on a non-numeric cell.
                if (!str.StartsWith("("))
                {
                    int columnShift = 1 - Mathf.CeilToInt(320f / getInstance().m_grid);
                    int rowShift = 1 - Mathf.CeilToInt(180f / getInstance().m_grid);
                    int cell = int.Parse(str);
                    int column = (cell / 10) + columnShift;
                    int row = (cell % 10) + rowShift;
                    move.position[i] = "(" + (column * this.m_grid) + "," + (row * this.m_grid) + ")";
                }
            }
        }

        /// <summary>
        /// Does nothing when no song is selected, and passing JSON text skips the asset load.
        /// Parsing, resetting the all-combo flag and clearing gesture samples happen before beats
        /// are read with the chart's cuttime. dealWithJsonData runs last because it reads the first
        /// beat.
        /// </summary>
        public void readNotes(string strJs = null)
        {
            if (string.IsNullOrEmpty(NavigationController.GetInstance().SongID))
            {
                return;
            }
            if (strJs == null)
            {
                TextAsset asset = this.loadNotes();
                strJs = asset.text;
            }
            this.m_notes = JsonUtility.FromJson<NoteInfo>(strJs);
            this.allComboChecked = false;
            Singleton<GestureSamples>.GetInstance().clearSamples();
            Singleton<BeatsManager>.GetInstance().ReadBeats(NavigationController.GetInstance().SongID, this.m_notes.cuttime);
            this.dealWithJsonData(this.m_notes);
        }

        /// <summary>
        /// Repositions both creators to a new time and leaves the all-combo flag as it is.
        /// </summary>
        public void seekTime(int videotime)
        {
            this.m_ceCreator.seekTime(videotime);
            this.m_recognizerCreator.seekTime(videotime);
        }

        public NoteInfo Notes
        {
            get
            {
                return this.m_notes;
            }
        }

        public ScoringParams Params
        {
            get
            {
                return this.scoreParams;
            }
        }
    }
}
