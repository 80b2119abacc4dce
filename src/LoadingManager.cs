/*
 * Runs one loading session: StartLoading shows the loading page, records a start time and asks
 * AssetBundleDownloadHelper to check the given catalogs, returning a task that the download
 * callback later completes. Each callback state retries a failed download, cancels, finishes or
 * reports progress. Progress goes through UpdateLoadingStatus to the page and to
 * checkDownLoadingTracking, which sends tracking events when 50%, 70% and 100% are crossed. The
 * milestone state lives in a static field, so every instance shares it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LoadingManager : MonoBaseManager {
	public ManagedTask<LoadingResult> StartLoading(List<string> catalogs, AssetBundleDownloadHelper.AssetBundleDownloadJudgeDelegate filter = null) {
		return _startLoading(catalogs, filter);
    }

    public class LoadingResult : BaseTaskResult {
        public float percent = 0;
        public bool canceled = false;        
    }

    /// <summary>
    /// The task returned to callers; it is completed by task.invoke inside the download callback.
    /// </summary>
    private class LoadingTask : ManagedTask<LoadingResult> {}

	/// <summary>
	/// Progress from the previous update, used to detect when a threshold is crossed;
	/// UpdateLoadingStatus(0) at the start of each session sets it back to 0.
	/// </summary>
	private static float last_progress;
	/// <summary>
	/// Holds the start time from TimeManager so each progress update can report the time elapsed
	/// since then.
	/// </summary>
	protected long loadingCostTime;

    protected ILoadingProgress _referLoadingPage = null;
	public GameObject showLoadingPage(){

		// If a live page is already referenced, nothing is transferred and null is returned, so a
		// second StartLoading reuses the open page.
		if(this.referLoadingPage is Component){
			return null;
		}
        PageController.GetInstance().transferToNewPage(PageEnum.MOBILE_LOADING_PAGE);
        GameObject pageObject = PageController.GetInstance().GetPageObject(PageEnum.MOBILE_LOADING_PAGE);
        if (pageObject != null) {
			this.referLoadingPage = pageObject.GetComponent<LoadingPage>();
        }	
        return pageObject;
    }

	public ILoadingProgress referLoadingPage{
		get{
			if(this._referLoadingPage==null)return null;

			// Unity's overloaded == makes a destroyed component compare equal to null, so a stale
			// page is cleared here; an implementation that is not a Component also becomes null
			// through "as" and is dropped.
			Component comp = this._referLoadingPage as Component;
			if(comp == null)this._referLoadingPage = null;
			return this._referLoadingPage;
		}

		set{
			this._referLoadingPage = value;
		}
	}

	private LoadingTask _startLoading(List<string> catalogs, AssetBundleDownloadHelper.AssetBundleDownloadJudgeDelegate filter = null) {
		LoadingTask task = new LoadingTask();
		showLoadingPage();
		this.loadingCostTime = TimeManager.GetInstance ().GetCurrentTime();
        UpdateLoadingStatus(0.0f);
		TrackingManager.GetInstance ().SendLaunchloadingStart ("0");
        AssetBundleDownloadHelper.GetInstance().CheckNewAssetBundle(catalogs, (AssetBundleDownloadStateData dat) => {			
			switch(dat.state)
			{
			case AssetBundleDownloadOverState.ERROR :
				// Up to the third error the same file is downloaded again; from retryTimes 3 on,
				// downloads stop, the user is logged out and the task fails.
				if(dat.retryTimes >= 3)
				{
					AssetBundleDownloadHelper.GetInstance().CancelDownloadAfterError();
					GlobalBehaviour.LoginManager.logout("asset bundle download error");
					task.invoke(false, new LoadingResult());
				}
				else
				{
					DownloadManager.GetInstance().RetryDownload(dat.statData.fileData);
				}
				break;

			case AssetBundleDownloadOverState.CANCEL :
				task.invoke(true, new LoadingResult(){canceled = true});
				break;

			case AssetBundleDownloadOverState.ONE_BUNDLE_FINISH :
				// The task succeeds only when every bundle is finished; progress is first forced
				// to 1 so the 100% tracking event is sent before completion.
				if (dat.totalCount == dat.finishedCount)
				{
					UpdateLoadingStatus(1.0f);
					task.invoke(true, new LoadingResult());
				}
				else
				{
					// Downloaded bundles count 0.8 and finished ones count 1; for example
					// totalCount 10, finishDownloadCount 5 and finishedCount 3 give (4 + 3) / 10 =
					// 0.7.
					float progress = (dat.finishDownloadCount * 0.8f + dat.finishedCount) / dat.totalCount;
					UpdateLoadingStatus(progress);
				}
				break;

			case AssetBundleDownloadOverState.JUST_UPDATE :
				float progress1 = (dat.finishDownloadCount * 0.8f + dat.finishedCount) / dat.totalCount;
				UpdateLoadingStatus(progress1);
				break;
			}
        }, filter);
		return task;
    }

    private void UpdateLoadingStatus(float progress)
    {
        string percentString = Mathf.Floor(progress * 100) + "%";
		
		// Reads the field directly and relies on Unity's null check, so a destroyed page is
		// skipped without being cleared.
		if((this._referLoadingPage as Component) != null){
			_referLoadingPage.SetLoadingProgress(progress);
		}	
		long updateTime = TimeManager.GetInstance ().GetCurrentTime ();
		this.checkDownLoadingTracking (progress, updateTime - loadingCostTime);
    }
		
	/// <summary>
	/// Coroutine that waits one second of scaled time and then runs the callback if one was given.
	/// </summary>
	private IEnumerator delayCallback(BasicDelegateV callBack) {
		yield return new WaitForSeconds(1.0f);

		if (callBack != null) {
			callBack ();
		}
	}

	private void checkDownLoadingTracking(float progress ,long duration){
		// Each milestone fires only when this update crosses it from below; a jump from 0.4 to
		// 0.75 sends steps 2 and 3 in the same call.
		if (LoadingManager.last_progress < 0.5f && progress >= 0.5f) {
			this.sendProgress (2, duration);
		}

		if (LoadingManager.last_progress < 0.7f && progress >= 0.7f) {
			this.sendProgress (3,duration);
		}

		if (LoadingManager.last_progress < 1f && progress >= 1f) {
			this.sendProgress (4,duration);
		}

		LoadingManager.last_progress = progress;
	}

	private void sendProgress(int step,long duration){
		AppMode mode = AppModeManager.GetInstance ().GetAppMode ();
		// Modes other than Dance and Touch send no progress events; duration is cast to int for
		// the tracking calls.
		switch (mode) {
		case AppMode.Dance:
			if (step == 2) {
				TrackingManager.GetInstance ().SendLaunchloading2 ("50%", (int)duration);
			} else if (step == 3) {
				TrackingManager.GetInstance ().SendLaunchloading3 ("70%", (int)duration);
			} else if (step == 4) {
				TrackingManager.GetInstance ().SendLaunchloadingEnd("100%", (int)duration);
			}
			break;
		case AppMode.Touch:
			if (step == 2) {
				TrackingManager.GetInstance ().SendTouchmodeDownload2 ("50%", (int)duration);
			} else if (step == 3) {
				TrackingManager.GetInstance ().SendTouchmodeDownload3 ("70%", (int)duration);
			} else if (step == 4) {
				TrackingManager.GetInstance ().SendTouchmodeDownloadEnd("100%", (int)duration);
			}
			break;
		}

		
	}
}
