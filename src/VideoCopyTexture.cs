/*
 * Each frame, while the linked player is paused or playing and has a video texture, sets this
 * object's material texture to it, assigning only when it differs.
 */
using UnityEngine;

public class VideoCopyTexture : MonoBehaviour {
	
	public MediaPlayerCtrl m_srcVideo;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (m_srcVideo != null) {
			if (m_srcVideo.GetCurrentState () == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED
			    || m_srcVideo.GetCurrentState () == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) {
				if (m_srcVideo.GetVideoTexture () != null
				    && transform.GetComponent<MeshRenderer> ().material.mainTexture != m_srcVideo.GetVideoTexture ()) {
					transform.GetComponent<MeshRenderer> ().material.mainTexture = m_srcVideo.GetVideoTexture ();
				}
			}
		}
	}
}
