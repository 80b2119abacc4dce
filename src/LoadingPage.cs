/*
 * A loading panel that shows progress as a bar and a whole-number percentage, with an optional
 * line of information text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class LoadingPage : MonoBehaviourPanel, ILoadingProgress
{
	[SerializeField]private ProgressBar loadingPic;
	[SerializeField]private Text txtPercent;
	[SerializeField]private Text txtInfo;

    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
		return base.checkUIValidation(uiCheck)
			.contains(loadingPic, "Loading Pic")
			.contains(txtPercent, "txtPercent");
    }
    
    void Update()
	{
	}

	public void onLoadingFailed()
	{
	}
	
	public void SetLoadingProgress(float progress, string info = null)
	{
		// Values outside 0 to 1 leave the bar and percentage unchanged. For example, 0.456 floors
		// to "45%". The info text is updated separately whenever it is given.
		if (progress >= 0f && progress <= 1f)
		{
			string percent = Mathf.Floor(progress * 100) + "%";
			loadingPic.SetPercent(progress);
			txtPercent.text = percent;
		}
		
		if (txtInfo != null && info != null)
		{
			txtInfo.text = info;
		}
	}
}
