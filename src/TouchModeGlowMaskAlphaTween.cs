/*
 * Pulses the alpha of an Image's colour in time with the NotesManager tempo. Start captures the
 * colour, beats per second and first-beat offset, then subscribes to NavigationController.OnStart.
 * Update does nothing until that event fires, then accumulates time and writes a sine-driven
 * alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using TelbeLia;

public class TouchModeGlowMaskAlphaTween : MonoBehaviour {

    public float m_speed = 2;

    public float m_alphaIntensity = 1;

    private Image m_glowMaskImage;

    private Color m_ImageColor;

    private float m_blinkStartTime;

    private float m_musicBps = 1;

    private bool m_GameStartTrigger;

    private float m_timeStep;

	void Start () 
    {
        if (m_glowMaskImage == null)
        {
            m_glowMaskImage = this.gameObject.GetComponent<Image>();
        }

        m_ImageColor = m_glowMaskImage.color;

        m_musicBps = NotesManager.getInstance().m_bpm / 60;

        // Removes whole beats from the millisecond first-beat time, leaving the offset within one
        // beat in seconds. Example: bpm 120 (500 ms beat) and firstBeat 1250 gives int(2.5)=2, so
        // 1250-1000=250 ms, or 0.25 s.
        m_blinkStartTime = (NotesManager.getInstance().m_firstBeat - ((int)(NotesManager.getInstance().m_firstBeat * NotesManager.getInstance().m_bpm / 60000f) * 60000f / NotesManager.getInstance().m_bpm)) / 1000f;

        m_GameStartTrigger = false;

        m_timeStep = 0;

        NavigationController.GetInstance().OnStart += OnGameStart;

        Debug.Log(" Bpm : " + m_musicBps + ", First Time : " + m_blinkStartTime);
	}

    void Update()
    {
        if (!m_GameStartTrigger)
        {
            return;
        }

        //时间戳 : 表示每个Beat的具体时间点;
        m_timeStep += Time.deltaTime;

        // 到达第一个Beat之前不做任何动作;
        if (m_blinkStartTime > m_timeStep)
        {
            return;
        }

        // 算法来源 http://gizma.com/easing/ : sin的 0 - 2PI 表示一个完整的Beat周期;
        var t = m_timeStep * Mathf.PI * m_speed * m_musicBps;
        var sinStep = Mathf.Sin(t) * m_alphaIntensity;

        m_glowMaskImage.color = new Color(m_ImageColor.r, m_ImageColor.g, m_ImageColor.b, sinStep);
    }

    private void OnGameStart()
    {
        m_GameStartTrigger = true;
    }

    private void OnDestroy()
    {
        NavigationController.GetInstance().OnStart -= OnGameStart;
    }
}
