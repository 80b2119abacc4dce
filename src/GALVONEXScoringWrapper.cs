/*
 * Calls the native jdScoring library through static extern functions. Constructing a wrapper ends
 * any previous native session before init, so each instance starts clean. Classifier data is read
 * from a TextAsset found by song and move name and passed to native code as a byte array with its
 * length. Moves, samples, the last score and session end go straight through to the matching
 * native entry points.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using AlleRio;
public class GALVONEXScoringWrapper
{
	[DllImportAttribute("jdScoring", EntryPoint = "init")]
	private static extern void init();

	[DllImportAttribute("jdScoring", EntryPoint = "loadClassifier")]
	private static extern bool loadClassifier(string moveName, [MarshalAs(UnmanagedType.LPArray)] [In] byte[] source, int sourceLength);

	[DllImportAttribute("jdScoring", EntryPoint = "loadMove")]
	private static extern bool loadMove(string moveName, int start, int duration, bool isGold, bool isLastOne);

	[DllImportAttribute("jdScoring", EntryPoint = "addSample")]
	private static extern bool addSample(float t, float x, float y, float z);

	[DllImportAttribute("jdScoring", EntryPoint = "getLastScore")]
	private static extern ScoreResult getLastScore();

	[DllImportAttribute("jdScoring", EntryPoint = "endScore")]
	private static extern bool endScore();

	public GALVONEXScoringWrapper()
	{
		GALVONEXScoringWrapper.endScore();
		GALVONEXScoringWrapper.init();
		Debug.Log("GALVONEXScoring Wrapper init");
	}

	public void loadClassifierWrapper(string songName, string moveName)
	{
		TextAsset textAsset = Singleton<ResourceManager>.GetInstance().LoadResource<TextAsset>(Singleton<SongData>.GetInstance().GetSongClassfierSource(songName, moveName));
		// A missing asset is logged and shown to the user in a notice with an OK button. The
		// move's classifier is then not loaded.
		if (textAsset == null)
		{
			string message = "Move file [" + moveName + "] of song [" + songName + "] doesn't exist";
			Debug.LogError(message);
			NotifyView notify = NotifyPanel.SendTestNotify(message, -1f, null);
			notify.AddOKButton(null);
			return;
		}
		byte[] bytes = textAsset.bytes;
		bool loaded = GALVONEXScoringWrapper.loadClassifier(moveName, bytes, bytes.Length);
		// The native load result is only logged; callers are not told about it.
		Debug.Log("read result = " + loaded + " length = " + bytes.Length);
	}

	public void loadMoveWrapper(string moveName, int start, int duration, bool isGold, bool isLastOne)
	{
		GALVONEXScoringWrapper.loadMove(moveName, start, duration, isGold, isLastOne);
	}

	public bool addSampleWrapper(float t, float x, float y, float z)
	{
		return GALVONEXScoringWrapper.addSample(t, x, y, z);
	}

	public ScoreResult getLastScoreWrapper()
	{
		return GALVONEXScoringWrapper.getLastScore();
	}

	public bool endScoreWrapper()
	{
		Debug.Log("end score wrapper");
		return GALVONEXScoringWrapper.endScore();
	}
}
