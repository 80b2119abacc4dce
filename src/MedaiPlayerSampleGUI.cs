/*
 * Sets m_bFinish to true when the assigned MediaPlayerCtrl raises OnEnd, which it subscribes to in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MedaiPlayerSampleGUI : MonoBehaviour
{
	public MediaPlayerCtrl scrMedia;
	public bool m_bFinish;

	void Start()
	{
		scrMedia.OnEnd += OnEnd;
	}

	void Update()
	{

	}

	void OnGUI()
	{
	}
		
	void OnEnd()
	{
		m_bFinish = true;
	}
}
