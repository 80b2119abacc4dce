// Stand-in for Unity's WebCamTexture: this machine has no camera, so devices is empty and Play does
// not start one (isPlaying stays false, no frame ever arrives); the texture reports Unity's 16x16
// size of a camera that has not delivered a frame, and blank pixels.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal string m_Name;

        public string name { get { return m_Name; } }
    }

    public sealed class WebCamTexture : Texture
    {
        private const int NoFrameSize = 16;

        public WebCamTexture() : this(string.Empty, 0, 0, 0) { }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            m_Width = NoFrameSize;
            m_Height = NoFrameSize;
        }

        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }

        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public bool isPlaying { get { return false; } }
        public bool didUpdateThisFrame { get { return false; } }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }

        public void Play()
        {
            Debug.LogWarning("WebCamTexture: no camera device");
        }

        public void Stop() { }

        public Color32[] GetPixels32() { return GetPixels32(null); }

        public Color32[] GetPixels32(Color32[] colors)
        {
            int n = width * height;
            if (colors == null || colors.Length < n) colors = new Color32[n];
            else System.Array.Clear(colors, 0, colors.Length);
            return colors;
        }
    }
}
