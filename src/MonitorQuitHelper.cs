/*
 * Asks for confirmation before leaving and, on OK, ends the app by killing its own process,
 * followed by Application.Quit.
 */
using LitJson;
using UnityEngine;
using SolnoNor;

public class MonitorQuitHelper : Singleton<MonitorQuitHelper>
{
    public void AskQuitMonitor()
    {
        const string tag = "ApplicationClose";
        // The tag prevents a second prompt from opening while one is already shown.
        if (NotifyPanel.GetInstance().GetNotifyView(tag) != null)
            return;
        NotifyPanel.SendNotify("您确定要退出娱乐？", tag, -1.0f).AddCancelButton().AddOKButton(() =>
        {
            QuitMonitor();
        });
    }

    public void QuitMonitor()
    {
        System.Diagnostics.Process.GetCurrentProcess().Kill ();
        Application.Quit();
    }
}
