// Stand-in for Unity's AudioSource: no sound, only the play state. Playing moves time on by
// Time.deltaTime each frame (Update, called by the frame loop); isPlaying stays true until the
// clip's length has passed (a looping source wraps around), so a clip of length 0 never plays.
// GetSpectrumData gives silence.
namespace UnityEngine
{
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        private float Length { get { return clip != null ? clip.length : 0f; } }

        public bool isPlaying { get { return m_Playing && !m_Paused && m_Time < Length; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = Mathf.Clamp(value, 0f, Length); }
        }

        public int timeSamples
        {
            get { return (int)(m_Time * AudioClip.Frequency); }
            set { time = (float)value / AudioClip.Frequency; }
        }

        private void OnEnable()
        {
            // playOnAwake, Unity's default
            if (clip != null && !m_Playing) Play();
        }

        private void OnDisable()
        {
            m_Playing = false;
        }

        private void Update()
        {
            if (!m_Playing || m_Paused) return;
            m_Time += Time.deltaTime;
            if (m_Time < Length) return;
            if (loop && Length > 0f) m_Time %= Length;
            else
            {
                m_Playing = false;
                m_Time = 0f;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            if (m_Time >= Length) m_Time = 0f;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }

        public void Pause()
        {
            if (m_Playing) m_Paused = true;
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            if (samples != null) System.Array.Clear(samples, 0, samples.Length);
        }
    }
}
