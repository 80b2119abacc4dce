/*
 * Fires an animator trigger at a fixed interval, counted in milliseconds of physics time.
 */
using UnityEngine;

public class ui_BeatReceiverInJson : MonoBehaviour
{
	public Animator m_BeatAnimator;
	public float m_BPM = 375;
	public string m_TriggerName = "BeatIt";

	private float m_step;
	private int m_triggerID;

	void Start()
	{
		if (m_BeatAnimator == null)
		{
			m_BeatAnimator = this.gameObject.GetComponent<Animator>();
			if (m_BeatAnimator == null)
			{
				Debug.LogError("_error : No Animator on GameObject " + this.gameObject.name + " !");
			}
		}
		m_triggerID = Animator.StringToHash(m_TriggerName);
	}

	void FixedUpdate()
	{
		// The threshold is m_BPM*4 ms. With 375 and a 20 ms fixed step, 1500 is reached and the
		// trigger fires about every 75 steps.
		if (m_step < m_BPM * 4)
		{
			m_step += Time.fixedDeltaTime * 1000;
		}
		else
		{
			m_step = Time.fixedDeltaTime * 1000;
			m_BeatAnimator.SetTrigger(m_triggerID);
		}
	}
}
