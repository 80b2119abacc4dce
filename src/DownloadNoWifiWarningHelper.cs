// DownloadNoWifiWarningHelper: asks the player once before downloads go over mobile data.
// DownloadManager waits for the callback before it starts the next queued download.
using UnityEngine;

public class DownloadNoWifiWarningHelper : Singleton<DownloadNoWifiWarningHelper>
{
    private bool m_alreadyAsked;
    private bool m_asking;

    private DownloadNoWifiWarningHelper()
    {
    }

    /// <summary>
    /// Calls onGoOn at once unless the device is on mobile data and the player has not agreed
    /// yet (forceAsk asks again). Otherwise it asks: agreeing goes on and is remembered; for
    /// videos the player may refuse, which drops the queued video downloads, while other
    /// downloads (the game's resources) can only go on.
    /// </summary>
    public void CheckWifi(BasicDelegateV onGoOn, int fileCount, bool forceAsk, bool isVideo)
    {
        bool mobileData = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        if (!mobileData || (m_alreadyAsked && !forceAsk))
        {
            onGoOn();
            return;
        }
        if (m_asking)
        {
            return;
        }

        string msg = "当前不是Wi-Fi网络，继续下载" + fileCount + "个文件将消耗流量，是否继续？";
        NotifyView view = NotifyPanel.SendNotify(msg, -1f, null);
        if (view == null)
        {
            onGoOn();
            return;
        }
        m_asking = true;
        view.AddButton("继续", () =>
        {
            m_asking = false;
            m_alreadyAsked = true;
            onGoOn();
        });
        if (isVideo)
        {
            view.AddCancelButton(() =>
            {
                m_asking = false;
                Singleton<DownloadManager>.GetInstance().removeVideoDownloadFromQueue();
            });
        }
    }

    public void setAlreadyAsked()
    {
        m_alreadyAsked = true;
    }

    public void resetAlreadyAsked()
    {
        m_alreadyAsked = false;
    }
}
