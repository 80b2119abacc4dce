/*
 * Records webcam frames into MP4 files through the native mp4codec functions, one file for each
 * segment of a round. InitCapture resets the shared static state and stores how many segments are
 * expected, and startCapture opens the chosen camera into a WebCamTexture shown on this Image's
 * material. Each setCapture call stores a flag word and runs Manuel_Update, where bit 0x2 means
 * recording, bits 8 to 11 give the segment index and bit 0x4 ends capture. When the segment index
 * equals the number of files created, the previous file is finished and a new one is opened.
 * Camera frames are converted to bytes, centred into a fixed 640x368 buffer, and written
 * repeatedly so the native frame count follows elapsed clip time at 25 fps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using TelsaNor;

public class CamCapture : MonoBehaviour {

    private const string PLATFORM_IMPORT = "mp4codec";

    private WebCamTexture texture;

    /// <summary>
    /// Packs a "file opened" flag into bit 0 and the number of frames written to the current file
    /// from bit 3 upward; endCapture zeroes it.
    /// </summary>
    private static int _video_capture_debug = 0;

    public const int WEB_CAM_TEX_WIDTH = 640;
    public const int WEB_CAM_TEX_HEIGHT = 368;
    public const int WEB_CAM_TEX_FPS = 25;

    /// <summary>
    /// 录像视频名 查找格式见GetVideoName()方法，由对应时间戳构成
    /// </summary>
    private static List<string> videoNameList = new List<string>();

    /// <summary>
    /// 视频名 用于Streamingasset路径
    /// </summary>
    public static string fileName = null;

    /// <summary>
    /// 视频url，用于桌面端发送给android端
    /// </summary>
    public static string videoFileUrl = null;


    /// <summary>
    /// 绝对路径地址，请勿删除
    /// </summary>
    public static string fileName2Save;
    /// <summary>
    /// 录像标记  录像时显示
    /// </summary>
    public GameObject capturing;

    public static bool SUPPORT_CAM = true;

    public static string path_autodance_saved;

    private int _video_capture_flag;

    private bool _isEnd;

    /// <summary>
    /// Fixed 640x368, 4-byte-per-pixel frame that addFrame always receives, whatever the camera's
    /// real size; it is reused, so bytes not overwritten keep earlier pixels.
    /// </summary>
    public static byte[] _texture_data = new byte[640 * 368 * 4];


    public static Color32[] _temp_color32 = new Color32[ WEB_CAM_TEX_WIDTH * WEB_CAM_TEX_HEIGHT];

    private const int FLAG_VIDEO_INITED = 1;

	/// <summary>
	/// Expected segment count for the round; OnDisable compares it with the number of files
	/// created.
	/// </summary>
	private int _autoDanceCount;

    #region native interface

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void initVideo(string fileName);

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void addFrame(byte[] rgb, int width, int height);

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void endVideo();

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void saveVideo(string fileName);

    #endregion

    private string createVideoFile()
    {
        
        string parent_path = Application.persistentDataPath + "/autodance_movie";
        path_autodance_saved = Application.persistentDataPath + "/ad_saved";

        FileManager.CreateDirectory(path_autodance_saved);
        FileManager.CreateDirectory(parent_path);
        // The movie folder is emptied only before the first segment of a round, which keeps the
        // earlier segments' files.
        if (videoNameList.Count == 0) // one autodance round only once
        {
            FileManager.ClearDirectory(parent_path);
        }
        fileName = GetVideoName();

        // Every non-word character in the local date and time string, such as slashes, colons and
        // spaces, becomes an underscore.
        fileName2Save = System.Text.RegularExpressions.Regex.Replace(DateTime.Now.ToString(), @"\W", "_") + ".mp4";

        string path = parent_path + "//" + fileName;
        // An existing file is deleted and recreated so the native encoder starts from an empty
        // file.
        FileInfo file = new FileInfo(path);
        if (!file.Exists)
        {
            file.Create().Dispose();
        }
        else
        {
            file.Delete();
            file.Create().Dispose();
        }

        videoFileUrl = Application.persistentDataPath + "/temp.mp4";

        // Sets bit 0 so that endCapture knows a file was opened.
        _video_capture_debug |= FLAG_VIDEO_INITED; // set success flag in this place

        // After this add, the list length is the segment index plus one, so Manuel_Update opens
        // the next file only when the next index arrives.
        videoNameList.Add(path);

        initVideo(path);

        Debug.Log("~~~~~~~~~~~~~~~~~~~~~~ createVideoFile: " + path);

        return path;
    }

    /// <summary>
    /// 视频文件名
    /// 根据服务器时间戳命名
    /// </summary>
    /// <returns>名字</returns>
    private static string GetVideoName()
    {
        return TimeManager.GetInstance().GetClientTime() + ".mp4";
    }

    private void initCameraPlay()
    {
        StartCoroutine(delayInitCamera());
    }

    private IEnumerator delayInitCamera()
    {
        var cameraCount = WebCamTexture.devices.Length;
        WebCamDevice device = CameraPanel.getLastChoosedCamera();   
        // Requests 640x368 at 25 fps; the camera may deliver another size, which Manuel_Update
        // centres into the fixed buffer.
        texture = new WebCamTexture(device.name, WEB_CAM_TEX_WIDTH, WEB_CAM_TEX_HEIGHT, WEB_CAM_TEX_FPS);
		gameObject.GetComponent<Image> ().material.mainTexture = texture;
        
		texture.Play();

        yield return new WaitForSeconds(2f);
    }

    public static string GetCurrentVideoName()
    {
        // Returns the latest path and throws when no file has been created yet.
        return videoNameList[videoNameList.Count - 1];
    }

    public static List<string> GetVideoList() {
        // Returns the shared static list itself after passing it to AutoDance.SortVideoList, so
        // callers see and can change the same list.
        AutoDance.SortVideoList(videoNameList);
        return videoNameList;
    }

    private void OnDisable()
    {
        if (texture != null)
        {
            texture.Stop();
            texture = null;
        }
        endCapture();
        _isEnd = true;

        // Fewer files than expected segments marks the whole recording invalid through
        // setVideoInvalid.
        if (_autoDanceCount > videoNameList.Count)
        {
            setVideoInvalid();
        }
    }

    private void Start()
    {
	}

    /// <summary>
    /// 手动编写 Update 接口，由外部传入视频录制的开关参数
    /// 继承MonoBehavior，此处勿修改
    /// </summary>
	private void Manuel_Update(float clip_delta) {

        if (texture == null)
        {
            return;
        }
        

        bool video_start = (_video_capture_flag & 0x2) != 0;

		if (capturing != null)
        {
			// The recording indicator follows bit 0x2 even after capture has ended, because this
			// runs before the _isEnd check.
			capturing.SetActive(video_start);
		}

        if (_isEnd)
        {
            return;
        }

        if (!SUPPORT_CAM)
        {
            return;
        }

        if (video_start)
        {
            // Bits 8 to 11 hold the segment index; for example, flag 0x0102 gives index 1 with
            // recording on. Index 0 with no files opens the first file, and index 1 with one file
            // finishes file 0 and then opens file 1.
            int frame_count = (_video_capture_flag >> 8) & 0x0F;

            if (frame_count == videoNameList.Count)
            {
				if (frame_count != 0) {
					endCapture ();
				}

                createVideoFile();
            }
        }

        if (texture.isPlaying && texture.didUpdateThisFrame)
        {
            // Reallocates when the camera's real size differs from 640x368, so GetPixels32
            // receives a buffer of matching length.
            if (_temp_color32.Length != (texture.width * texture.height))
            {
                Debug.Log ("~~~~~~~~~ realloc _temp_color32 data buffer");
                _temp_color32 = new Color32[texture.width * texture.height];
            }

            Color32[] cs = _temp_color32;
            texture.GetPixels32(cs);
            byte[] brgb = Color32ArrayToByteArray(cs);

            if (brgb.Length > 0)
            {
                // Half the gap between the requested and delivered sizes; for example, a 640x480
                // frame gives offsetx 0 and offsety -56.
                int offsetx = (texture.requestedWidth - texture.width) / 2;
                int offsety = (texture.requestedHeight - texture.height) / 2;

                // Copies byte by byte, so the x offset is scaled by 4. Bytes falling outside
                // either image are skipped, which centres the frame in the 640-wide buffer.
                if (offsetx != 0) {
                    for (int y = 0; y < WEB_CAM_TEX_HEIGHT; y++) {
                        for (int x = 0; x < 640 * 4; x++) {
                            if (y - offsety < 0 || y - offsety >= texture.height || x - offsetx * 4 < 0 || x - offsetx * 4 >= texture.width * 4)
                                continue;
                            _texture_data [y * WEB_CAM_TEX_WIDTH * 4 + x] = brgb [(-offsety + y) * texture.width * 4 - offsetx * 4 + x];
                        }

                    }
                } else if (offsety < 0) {
                    // For a taller frame such as 640x480, the copy starts 71680 bytes (28 rows) in
                    // and takes 942080 bytes, exactly 368 rows.
                    Array.Copy (brgb, (texture.width * 4 * -offsety )/2, _texture_data, 0, Math.Min (_texture_data.Length, brgb.Length));
                } else {
                    // For a shorter frame such as 640x360, offsety is 4, and 921600 bytes land
                    // 10240 bytes (4 rows) down, leaving 4 rows of older data at each edge.
                    Array.Copy (brgb, 0, _texture_data, (texture.width * 4 * (texture.requestedHeight - texture.height)) / 2, Math.Min (_texture_data.Length, brgb.Length));
                }


            }
        }


        if (video_start)
        {
            // Frames are written even on calls where the camera delivered nothing new, repeating
            // the buffer's last contents.
            addFrameData2NativePlugin(_texture_data, clip_delta);
        }

		if ((_video_capture_flag & 0x4) != 0) {

			endCapture ();
			// Setting _isEnd makes every later Manuel_Update return before touching the camera
			// data or the encoder.
			_isEnd = true;
        }
        
    }

    /// <summary>
    /// Treats clip_delta as milliseconds, clamped to at least 1, and writes frames until
    /// ceil(clip_delta / 1000 * 25) have been written to this file. For example, 200 ms gives a
    /// target of 5; with 3 already written, 2 more copies are added.
    /// </summary>
    private void addFrameData2NativePlugin(byte[] brgb, float clip_delta = 0)
    {
		if (clip_delta < 1) {
			clip_delta = 1f;
		}
		int videoDebugMs = (_video_capture_debug >> 3);

		int frameNumber = Mathf.CeilToInt (clip_delta / 1000 * WEB_CAM_TEX_FPS);
		if (frameNumber <= videoDebugMs) {
			return;
		}

		int delayCounter = frameNumber - videoDebugMs;
		for (int i = 0; i < delayCounter; i++) {

			videoDebugMs = (_video_capture_debug >> 3);
			// Adds one to the frame count in bits 3 and above while keeping the low three flag
			// bits.
			_video_capture_debug = ((videoDebugMs + 1) << 3) | (_video_capture_debug & ((1 << 3) - 1));
			Debug.Log (" ~~~add frame :" + videoDebugMs);
			addFrame (brgb, WEB_CAM_TEX_WIDTH, WEB_CAM_TEX_HEIGHT);
		}
		if (delayCounter > 1) {
			Debug.Log (delayCounter + " frame record in a row.");
		}
    }

    /// <summary>
    /// Returns null for null or empty input; otherwise copies the pinned pixels' r, g, b, a bytes
    /// and swaps bytes 0 and 2 of each pixel, giving b, g, r, a order.
    /// </summary>
    private static byte[] Color32ArrayToByteArray(Color32[] colors)
    {
        if (colors == null || colors.Length == 0)
        {
            return null;
        }
        int lengthOfColor32 = Marshal.SizeOf(typeof(Color32));
        int length = lengthOfColor32 * colors.Length;
        byte[] bytes = new byte[length];

        GCHandle handle = default(GCHandle);
        try
        {
            handle = GCHandle.Alloc(colors, GCHandleType.Pinned);
            IntPtr ptr = handle.AddrOfPinnedObject();
            Marshal.Copy(ptr, bytes, 0, length);
        }
        finally
        {
            // The comparison with default skips Free when Alloc threw before a handle existed.
            if (handle != default(GCHandle))
                handle.Free();
        }

		var temp = (byte)0;
		for (int i = 0; i < length; i += 4) {
			temp = bytes[i];
			bytes[i] = bytes[i + 2];
			bytes[i + 2] = temp;
		}
        return bytes;
    }

    #region public func

    /// <summary>
    /// 开始录像
    /// </summary>
    public void InitCapture(int total)
    {
		SUPPORT_CAM = true;
        videoNameList.Clear();
		_autoDanceCount = total;

		videoFileUrl = null;
		fileName2Save = null;
		path_autodance_saved = null;
		fileName = null;

        _video_capture_debug = 0;
        _isEnd = false;
        _video_capture_flag = FLAG_VIDEO_INITED;
    }

    public void startCapture()
    {
        // The camera is opened only when CameraPanel reports it enabled; otherwise SUPPORT_CAM
        // stays false and Manuel_Update returns before recording.
        SUPPORT_CAM = CameraPanel.isCameraEnabled();

        if (!SUPPORT_CAM)
        {
            return;
        }

        initCameraPlay();
    }

    /// <summary>
    /// 结束录像
    /// </summary>
    public void endCapture()
    {
        if (_isEnd)
        {
            return;
        }

        // No file has been opened since the last reset. Because the counter is zeroed below, a
        // second call without a new createVideoFile in between also ends up here.
        if ((_video_capture_debug & FLAG_VIDEO_INITED) == 0)
        {
            // if not all videos inited, system error is the most possible situation
            setVideoInvalid();
            return;
        }

        if (!SUPPORT_CAM)
        {
            // if no camera opened, no need to capture
            return;
        }

        Debug.Log("end capture...");

        int frame_count = _video_capture_debug >> 3;

        // A file with no frames yet gets one frame of the current buffer before it is closed.
        if (frame_count == 0)
        {
            addFrameData2NativePlugin(_texture_data); 
        }

        frame_count = _video_capture_debug >> 3;


        _video_capture_debug |= 2;
        endVideo();

        // Resets the frame count and flags so the next file counts its frames from zero again.
        _video_capture_debug = 0;
    }

    /// <summary>
    /// Clears the shared names and turns off SUPPORT_CAM, so Manuel_Update returns early from then
    /// on.
    /// </summary>
    private static void setVideoInvalid()
    {
        fileName = null;
        videoFileUrl = null;
        SUPPORT_CAM = false;
    }


    public static void saveCapture()
    {

    }

    /// <summary>
    /// Manuel_Update has no other caller here, so capture advances only at the pace of these calls.
    /// </summary>
    public void setCapture(int flag, float clip_delta)
    {
        _video_capture_flag = flag;
        Manuel_Update(clip_delta);
    }

    #endregion

}
