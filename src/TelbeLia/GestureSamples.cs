/*
 * Caches gesture templates by name, parsing each one from a TextAsset's XML text with GestureIO.
 */
using System.Collections;
using System;
using PDollarGestureRecognizer;
namespace TelbeLia{
	public class GestureSamples : Singleton<GestureSamples>
	{
		private Hashtable m_gesturesamples = new Hashtable();
		public void clearSamples()
		{
			m_gesturesamples.Clear();
		}
		public bool containsSamples(string name)
		{
			return m_gesturesamples.Contains(name);
		}
        /// <summary>
        /// A null asset is skipped, and adding the same name twice makes Hashtable.Add throw.
        /// </summary>
        public void addSample(UnityEngine.TextAsset sample, string name)
		{
			if (sample == null){
	            return;
	        }
	        Gesture gesturetype = GestureIO.ReadGestureFromXML(sample.text);
	        m_gesturesamples.Add(name, gesturetype);
		}
		/// <summary>
		/// Unknown names are logged and return null.
		/// </summary>
		public Gesture getGestureSample(string name)
		{
			if (!m_gesturesamples.Contains(name))
	        {
				UnityEngine.Debug.Log("unknow gesture "+name);
				return null;
	        }
	        return m_gesturesamples[name] as Gesture;
		}
	}
}
