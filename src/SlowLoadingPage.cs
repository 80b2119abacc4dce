/*
 * A loading panel that needs an explicit ready signal and reports ready once animationTime seconds
 * have passed.
 */
using UnityEngine;

public class SlowLoadingPage : LoadingPage
{
	[SerializeField]private float animationTime;

	private float readyTime;

	void Update () 
	{
		if (!IsReady())
		{
			readyTime += Time.deltaTime;
			if (readyTime > animationTime)
			{
				PanelIsReady();
			}
		}
	}

	protected override bool NeedReady()
	{
		return true;
	}
}
