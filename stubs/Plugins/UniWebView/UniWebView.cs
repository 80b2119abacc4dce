// Stand-in for the UniWebView 2 plug-in (UniWebView, UniWebViewEdgeInsets, UniWebViewHelper,
// UniWebViewTransitionEdge). There is no native web view: it loads nothing from outside. It keeps the
// URL, its history, the insets and the shown state, and reports each load as complete (unsuccessful,
// since nothing was fetched) on the next frame. OnWebViewShouldClose is never raised: no native back button.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None = 0,
    Top,
    Left,
    Bottom,
    Right
}

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public static class UniWebViewHelper
{
    /// <summary>Pixels per point of the screen; a desktop screen has one.</summary>
    public static float screenScale
    {
        get { return 1f; }
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public bool backButtonEnable = true;
    public bool immersiveMode = true;

    private UniWebViewEdgeInsets _insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    private readonly List<string> history = new List<string>();
    private bool loadPending;
    private bool shown;

    public UniWebViewEdgeInsets insets
    {
        get { return _insets; }
        set { _insets = value ?? new UniWebViewEdgeInsets(0, 0, 0, 0); }
    }

    /// <summary>The page shown now, or empty before the first load.</summary>
    public string currentUrl
    {
        get { return history.Count > 0 ? history[history.Count - 1] : string.Empty; }
    }

    public void Load()
    {
        Load(url);
    }

    public void Load(string aUrl)
    {
        url = aUrl;
        if (string.IsNullOrEmpty(aUrl))
        {
            return;
        }
        if (history.Count == 0 || history[history.Count - 1] != aUrl)
        {
            history.Add(aUrl);
        }
        loadPending = true;
    }

    public void Reload()
    {
        if (history.Count > 0)
        {
            loadPending = true;
        }
    }

    public bool CanGoBack()
    {
        return history.Count > 1;
    }

    public void GoBack()
    {
        if (CanGoBack())
        {
            history.RemoveAt(history.Count - 1);
            loadPending = true;
        }
    }

    public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        shown = true;
        if (finishAction != null)
        {
            finishAction();
        }
    }

    private void Update()
    {
        if (loadPending)
        {
            loadPending = false;
            if (OnLoadComplete != null)
            {
                OnLoadComplete(this, false, "no web view in this player: " + currentUrl + " was not loaded");
            }
        }
    }
}
