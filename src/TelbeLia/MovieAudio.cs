using UnityEngine;
using System.Collections;

namespace TelbeLia
{

    /// <summary>
    /// Keeps the song audio in step with the movie slider. getAudioTime() returns milliseconds.
    /// </summary>
    public class MovieAudio : MonoBehaviour
    {

        private AudioSource m_audio;
        private double m_initTime;
        public MovieSlider m_movieSlider;
        static MovieAudio instance;
        // Use this for initialization
        void Awake()
        {
            instance = this;
            m_audio = GetComponent<AudioSource>();
            loadAudioClip();
        }


        void Update()
        {
            if (m_audio)
            {
                // Every 30th frame, once the audio has started, a drift of more than 100 ms from
                // the movie moves the audio to the movie time, in seconds as the clip takes it.
                if (m_audio.time > 0 && m_movieSlider && (Time.frameCount % 30) == 0 &&
                   Mathf.Abs(getAudioTime() - m_movieSlider.getMovieTimeInt()) > 100)
                {
                    SeekAudio(m_movieSlider.getMovieTime());
                }
            }
        }

        void loadAudioClip()
        {

        }

        public static MovieAudio getInstance() { return instance; }

        public void SeekAudio(float time)
        {
            // Negative times are ignored, so the clip position is never set below zero.
            if (time < 0)
                return;
            m_audio.time = (time);
        }

        public void ToggleAudioPause(bool pause)
        {
            if (pause)
            {
                m_audio.Pause();
            }
            else
            {
                m_audio.UnPause();
            }
        }

        public void stopAudio()
        {
            m_audio.Stop();
        }

        public void OnVideoReady()
        {

        }


        // get the playing time of audio
        public int getAudioTime()
        {
            return (int)(m_audio.time * 1000);
        }

        IEnumerator SyncAudio()
        {
            // Both the time and the sample position are reset to the start before playback and the
            // slider carry on together.
            m_audio.time = 0;
            m_audio.timeSamples = 0;
            m_audio.volume = 1;
            DancerRoom2.getInstance().continuePlay();
            m_movieSlider.onGameStart();
            yield break;
        }


    }

}
