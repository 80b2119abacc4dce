// Stand-in for the Easy Movie Texture video plug-in's MediaPlayerCtrl (as customised by the game:
// OnStartPlayResult, Call_Reverse). Nothing is decoded: Load reads only the MP4 header (mvhd for the
// length, tkhd for the picture size) of the file or loopback URL, and the position then advances with
// Unity time while playing. The video texture is a blank texture of the video's size.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY = 0,
        READY = 1,
        END = 2,
        PLAYING = 3,
        PAUSED = 4,
        STOPPED = 5,
        ERROR = 6
    }

    public delegate void VideoEnd();
    public delegate void VideoStartPlayResult(bool result);

    public event VideoEnd OnEnd;
    public event VideoStartPlayResult OnStartPlayResult;

    public GameObject[] m_TargetMaterial;
    public bool m_bAutoPlay = true;

    private MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    private string fileName;
    private int loadId;
    private double positionMs;
    private int durationMs;
    private int videoWidth;
    private int videoHeight;
    private float volume = 1f;
    private bool reversed;
    private bool playRequested;
    private bool startReported;
    private Texture2D videoTexture;

    private static readonly HttpClient http = new HttpClient();
    private readonly object probeLock = new object();
    private ProbeResult probeResult;

    private class ProbeResult
    {
        public int id;
        public bool ok;
        public int durationMs;
        public int width;
        public int height;
        public string error;
    }

    public void Load(string strFileName)
    {
        fileName = strFileName;
        state = MEDIAPLAYER_STATE.NOT_READY;
        positionMs = 0;
        durationMs = 0;
        playRequested = m_bAutoPlay;
        startReported = false;
        int id = ++loadId;
        lock (probeLock)
        {
            probeResult = null;
        }
        Task.Run(() =>
        {
            ProbeResult r = Probe(strFileName);
            r.id = id;
            lock (probeLock)
            {
                probeResult = r;
            }
        });
    }

    public void Play()
    {
        switch (state)
        {
            case MEDIAPLAYER_STATE.NOT_READY:
                playRequested = true;
                break;
            case MEDIAPLAYER_STATE.READY:
            case MEDIAPLAYER_STATE.PAUSED:
            case MEDIAPLAYER_STATE.STOPPED:
            case MEDIAPLAYER_STATE.END:
                if (state == MEDIAPLAYER_STATE.END)
                {
                    positionMs = 0;
                }
                state = MEDIAPLAYER_STATE.PLAYING;
                ReportStart(true);
                break;
        }
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING)
        {
            state = MEDIAPLAYER_STATE.PAUSED;
        }
        playRequested = false;
    }

    public void Stop()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING || state == MEDIAPLAYER_STATE.PAUSED || state == MEDIAPLAYER_STATE.END)
        {
            state = MEDIAPLAYER_STATE.STOPPED;
        }
        positionMs = 0;
        playRequested = false;
    }

    public void SeekTo(int iSeek)
    {
        positionMs = Math.Max(0, Math.Min(iSeek, durationMs));
    }

    public void SetVolume(float fVolume)
    {
        volume = Mathf.Clamp01(fVolume);
    }

    /// <summary>The game's flag for a vertically flipped picture; a blank texture looks the same either way.</summary>
    public void Call_Reverse()
    {
        reversed = true;
    }

    /// <summary>Length in milliseconds; 0 until the header has been read.</summary>
    public int GetDuration()
    {
        return durationMs;
    }

    /// <summary>Position in milliseconds.</summary>
    public int GetSeekPosition()
    {
        return (int)positionMs;
    }

    public int GetVideoWidth()
    {
        return videoWidth;
    }

    public int GetVideoHeight()
    {
        return videoHeight;
    }

    public Texture2D GetVideoTexture()
    {
        return videoTexture;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    private void Update()
    {
        ApplyProbe();
        if (state != MEDIAPLAYER_STATE.PLAYING)
        {
            return;
        }
        positionMs += Time.deltaTime * 1000.0;
        if (positionMs >= durationMs)
        {
            positionMs = durationMs;
            state = MEDIAPLAYER_STATE.END;
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }

    private void ApplyProbe()
    {
        ProbeResult r;
        lock (probeLock)
        {
            r = probeResult;
            probeResult = null;
        }
        if (r == null || r.id != loadId || state != MEDIAPLAYER_STATE.NOT_READY)
        {
            return;
        }
        if (!r.ok)
        {
            Debug.LogWarning("MediaPlayerCtrl: cannot open " + fileName + ": " + r.error);
            state = MEDIAPLAYER_STATE.ERROR;
            ReportStart(false);
            return;
        }
        durationMs = r.durationMs;
        videoWidth = r.width;
        videoHeight = r.height;
        videoTexture = new Texture2D(Math.Max(1, videoWidth), Math.Max(1, videoHeight));
        state = MEDIAPLAYER_STATE.READY;
        if (playRequested)
        {
            Play();
        }
    }

    private void ReportStart(bool result)
    {
        if (startReported)
        {
            return;
        }
        startReported = true;
        if (OnStartPlayResult != null)
        {
            OnStartPlayResult(result);
        }
    }

    // ---- MP4 header reading (ISO base media file format boxes) ----

    private static ProbeResult Probe(string name)
    {
        ProbeResult r = new ProbeResult();
        try
        {
            using (Stream s = Open(name))
            {
                Mp4Info info = new Mp4Info();
                ReadBoxes(s, long.MaxValue, info, 0);
                if (info.timescale <= 0)
                {
                    r.error = "no movie header (mvhd)";
                    return r;
                }
                r.ok = true;
                r.durationMs = (int)Math.Min(int.MaxValue, info.duration * 1000 / info.timescale);
                r.width = info.width;
                r.height = info.height;
            }
        }
        catch (Exception e)
        {
            r.error = e.Message;
        }
        return r;
    }

    private static Stream Open(string name)
    {
        if (name.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || name.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            Uri uri = new Uri(name);
            // Only a loopback address is read here, while the plug-in itself can play a video
            // streamed from a remote server. Any other URL throws, Probe records the message, and
            // ApplyProbe then sets the ERROR state and reports a failed start through
            // OnStartPlayResult.
            if (!uri.IsLoopback)
            {
                throw new IOException("only loopback URLs are read");
            }
            return http.GetStreamAsync(uri).GetAwaiter().GetResult();
        }
        string path = name;
        if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
        {
            path = new Uri(path).LocalPath;
        }
        else if (!Path.IsPathRooted(path))
        {
            path = Path.Combine(Application.streamingAssetsPath, path);
        }
        return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
    }

    private class Mp4Info
    {
        public long timescale;
        public long duration;
        public int width;
        public int height;
    }

    /// <summary>Walks the boxes up to end, descending into moov/trak, reading mvhd and the first tkhd with a picture.</summary>
    private static void ReadBoxes(Stream s, long end, Mp4Info info, int depth)
    {
        byte[] head = new byte[16];
        long pos = 0;
        while (pos < end)
        {
            if (!ReadFull(s, head, 0, 8))
            {
                return;
            }
            long size = ReadUInt32(head, 0);
            string type = System.Text.Encoding.ASCII.GetString(head, 4, 4);
            long headerSize = 8;
            if (size == 1)
            {
                if (!ReadFull(s, head, 8, 8))
                {
                    return;
                }
                size = (ReadUInt32(head, 8) << 32) | ReadUInt32(head, 12);
                headerSize = 16;
            }
            else if (size == 0)
            {
                size = end == long.MaxValue ? long.MaxValue : end - pos;
            }
            if (size < headerSize)
            {
                throw new IOException("bad box size");
            }
            long payload = size == long.MaxValue ? long.MaxValue : size - headerSize;
            if (type == "moov" || type == "trak")
            {
                ReadBoxes(s, payload, info, depth + 1);
                if (type == "moov")
                {
                    return;
                }
            }
            else if (type == "mvhd" || type == "tkhd")
            {
                if (payload > 1 << 16)
                {
                    throw new IOException("bad " + type);
                }
                byte[] data = new byte[payload];
                if (!ReadFull(s, data, 0, data.Length))
                {
                    return;
                }
                if (type == "mvhd")
                {
                    ReadMvhd(data, info);
                }
                else
                {
                    ReadTkhd(data, info);
                }
            }
            else if (!Skip(s, payload))
            {
                return;
            }
            if (size == long.MaxValue)
            {
                return;
            }
            pos += size;
        }
    }

    private static void ReadMvhd(byte[] d, Mp4Info info)
    {
        if (d[0] == 1)
        {
            info.timescale = ReadUInt32(d, 20);
            info.duration = (ReadUInt32(d, 24) << 32) | ReadUInt32(d, 28);
        }
        else
        {
            info.timescale = ReadUInt32(d, 12);
            info.duration = ReadUInt32(d, 16);
        }
    }

    private static void ReadTkhd(byte[] d, Mp4Info info)
    {
        if (info.width > 0 || d.Length < 8)
        {
            return;
        }
        int w = (int)(ReadUInt32(d, d.Length - 8) >> 16);
        int h = (int)(ReadUInt32(d, d.Length - 4) >> 16);
        if (w > 0 && h > 0)
        {
            info.width = w;
            info.height = h;
        }
    }

    private static long ReadUInt32(byte[] b, int o)
    {
        return ((long)b[o] << 24) | ((long)b[o + 1] << 16) | ((long)b[o + 2] << 8) | b[o + 3];
    }

    private static bool ReadFull(Stream s, byte[] buf, int offset, int count)
    {
        while (count > 0)
        {
            int n = s.Read(buf, offset, count);
            if (n <= 0)
            {
                return false;
            }
            offset += n;
            count -= n;
        }
        return true;
    }

    private static bool Skip(Stream s, long count)
    {
        if (s.CanSeek)
        {
            if (s.Position + count > s.Length)
            {
                return false;
            }
            s.Seek(count, SeekOrigin.Current);
            return true;
        }
        byte[] buf = new byte[81920];
        while (count > 0)
        {
            int n = s.Read(buf, 0, (int)Math.Min(buf.Length, count));
            if (n <= 0)
            {
                return false;
            }
            count -= n;
        }
        return true;
    }
}
