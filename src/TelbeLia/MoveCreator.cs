/*
 * Plays the dance-move pictures on a timeline. When playback passes an entry's time, its JSON is
 * parsed and its animations are shown one after another on this object's Image. Each picture is
 * loaded from asset paths built from the move name, then rotated and animated. It is hidden by
 * scaling to zero when its duration ends. Disabling the object also hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia
{
	public class MoveCreator : BaseCreator {
		public AssetBundleLinkProperty moveAsset;
		public AssetBundleLinkProperty moveMaskAsset;

		private MoveInfo m_currentmovejson;

		void OnDisable () {
            BasicFunc.SetScale(this.gameObject, 0f);
		}
		public void checkTime(int time)
		{
			if (m_nexttime <= 0) {
				return;
			}
			if (time > m_nexttime)
			{
				createMove();
				moveNext();
			}
		}

		void createMove()
		{
			m_currentmovejson = JsonUtility.FromJson<MoveInfo>(m_timedJson[m_nextindex].Value);
			string name = m_currentmovejson.name;
		
			int count = m_currentmovejson.ani.Length;
			// Without an animation list, the move repeats its own name count times and keeps its
			// durations as parsed. With a list, the span end minus start is split evenly: 4000 -
			// 1000 over 3 animations gives 1000 each, and a span of 1000 over 3 gives 333 each
			// after truncation.
			if (count == 0)
			{
				count = m_currentmovejson.count;
				m_currentmovejson.ani = new string[count];
				for (int i = 0; i < count; ++i) {
					m_currentmovejson.ani [i] = name;
				}
			} else {
				float totalDuration = m_currentmovejson.end - m_currentmovejson.start;
				m_currentmovejson.duration = new int[count];
				for (int i = 0; i < count; ++i) {
					m_currentmovejson.duration [i] = (int)(totalDuration / count);
				}

			}
			StartCoroutine(showMove());
		}
		
		void loadOneMove(string moveName, int movetype, float duration)
		{
			// The first five characters of the move name are dropped to get the asset name, which
			// fills both placeholders of each path.
			string sceneName = moveName.Substring(5);
			BasicFunc.LoadImage(this.GetComponent<Image>(), string.Format(moveAsset.relativePath, sceneName, sceneName), true);
			Texture2D cutomColor = ResourceManager.GetInstance().LoadResource<Texture2D>(string.Format(moveMaskAsset.relativePath, sceneName, sceneName, "m"));
			Sprite insideMask = ResourceManager.GetInstance().LoadResource<Sprite>(string.Format(moveMaskAsset.relativePath, sceneName, sceneName, "inner"));
			this.GetComponent<Animator>().enabled = false;//important
			int x = m_currentmovejson.vertical;
			int y = m_currentmovejson.horizontal;
			int z = m_currentmovejson.rotation;
			this.GetComponent<RectTransform>().eulerAngles = new Vector3(x, y, z);
			// Non-shake moves fade through the alpha mask over their duration in seconds; shake
			// moves run the Animator instead.
			if (!MoveTypeHelper.isShake (movetype))
				GetComponent<AlphaMaskAnimation>().startAlphaAnim(duration / 1000f, 0.9f, 0, cutomColor, insideMask);
			else {
				this.GetComponent<Animator>().enabled = true;
			}
			// Started by name so that showMove can cancel it; it hides the picture after duration
			// milliseconds.
			StartCoroutine("hideMove", duration);
		}
		
		IEnumerator showMove()
		{
			int count = m_currentmovejson.ani.Length;
			int type = m_currentmovejson.type;
			string[] positions = m_currentmovejson.position;
			for (int i = 0; i < count; ++i)
			{
				if (i > 0)
					{
						// Each animation after the first waits for the previous one's duration. It
						// then cancels the previous pending hide, so the next picture is not
						// scaled away.
						yield return new WaitForSeconds(m_currentmovejson.duration[i-1] / 1000f);
				}
				StopCoroutine ("hideMove");
				loadOneMove(m_currentmovejson.ani[i], type, m_currentmovejson.duration[i]);
			}
		}
		IEnumerator hideMove(float beattime)
		{
			yield return new WaitForSeconds((float)beattime / 1000f);
			BasicFunc.SetScale(this.gameObject, 0f);
		}	
	}
}
