/*
 * Hosts a UniWebView inside a UI frame and sizes it to cover the screen area of webViewRect, with
 * the last awakened instance reachable through GetInstance. LoadUrl or SendArg set the address and
 * call Load, which shows the frame, creates the web view if needed and lays it out. Back hides the
 * frame, destroys the web view and raises onClose with -1, so the next Load builds a fresh one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonWebView : MonoBehaviourPanel {
	public CommonWebView()
	{
		needBackButton = true;
	}



	[SerializeField]
	RectTransform frame;

	[SerializeField]
	RectTransform webViewRect;

    static CommonWebView instance;

    public static CommonWebView GetInstance()
    {
        return instance;
    }

	UniWebView m_uniWebView;

	protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
	{
		return base.checkUIValidation(uiCheck).contains("Frame", MonoBehaviourUICheckable.checkUI(frame).contains("webViewRect", webViewRect));
	}

	protected override void Awake()
	{
		base.Awake();
		checkWebPage();
        instance = this;
        frame.gameObject.SetActive(false);
    }

	void checkWebPage()
	{
		// Creates the web view only when none exists, which is at Awake and again after Back has
		// destroyed it; the close handler returning false keeps the web view from closing itself.
		if(m_uniWebView == null)
		{
			m_uniWebView = BasicFunc.AddComponentIfNo<UniWebView>(webViewRect.gameObject);
			m_uniWebView.backButtonEnable = false;
			m_uniWebView.immersiveMode = true;
			m_uniWebView.OnWebViewShouldClose += M_uniWebView_OnWebViewShouldClose;
		}
    }

	bool M_uniWebView_OnWebViewShouldClose(UniWebView webView)
	{
		return false;
	}

	void Start()
    {

    }

	string url = "about:blank";

    public void LoadUrl(string _url)
    {
		url = _url;
        Load();
    }

    public void Load()
    {
		this.gameObject.SetActive(true);
		frame.gameObject.SetActive(true);
		checkWebPage();
        //relayout
        var rect = webViewRect.GetComponent<RectTransform>();
        Vector3[] corners = new Vector3[4];
        // Corner 0 is the bottom-left and corner 2 the top-right of the rect, and only these two
        // are used below. The parent canvas needs a worldCamera for this projection.
        rect.GetWorldCorners(corners);

        Canvas parentCanvas = rect.GetComponentInParent<Canvas>();
        Camera cam = parentCanvas.worldCamera;
        // Corners go through the canvas camera's view and projection to get -1..1 coordinates, then are
        // mapped to 0..1 below; for example x of -1 becomes 0.
        Matrix4x4 viewProj = cam.projectionMatrix * cam.worldToCameraMatrix;
        corners[0] = viewProj.MultiplyPoint(corners[0]);
        corners[1] = viewProj.MultiplyPoint(corners[1]);
        corners[2] = viewProj.MultiplyPoint(corners[2]);
        corners[3] = viewProj.MultiplyPoint(corners[3]);


        float leftMostPosition = corners[0].x * 0.5f + 0.5f;
        float topMostPosition = corners[0].y * 0.5f + 0.5f;
        float rightMostPosition = corners[2].x * 0.5f + 0.5f;
        float bottomMostPosition = corners[2].y * 0.5f + 0.5f;

        float scale = UniWebViewHelper.screenScale;

        // Each inset is the gap in pixels between the rect and that screen edge, then divided by
        // the screen scale and truncated to int. For example, with a 1920-pixel-high screen and
        // the rect's top at 0.9, the top inset is 1920 * 0.1 - 0.5 = 191.5, which at scale 2
        // becomes 95.
        float topEdge = Screen.height * (1f - bottomMostPosition) - 0.5f;
        float bottomEdge = Screen.height * topMostPosition + 0.5f;
        float leftEdge = Screen.width * leftMostPosition + 0.5f;
        float rightEdge = Screen.width * (1.0f - rightMostPosition) - 0.5f;

        topEdge = topEdge / scale;
        bottomEdge = bottomEdge / scale;
        leftEdge = leftEdge / scale;
        rightEdge = rightEdge / scale;

        Debug.LogFormat("top = {0}, bottom={1}, left = {2}, right={3}", topEdge, bottomEdge, leftEdge, rightEdge);

        m_uniWebView.insets = new UniWebViewEdgeInsets((int)topEdge,(int)leftEdge,(int)bottomEdge,(int)rightEdge);
        m_uniWebView.Load(url);

        m_uniWebView.Show(true, UniWebViewTransitionEdge.None, 0.4f, null);
    }

	public override void SendArg(BaseObject obj)
	{
		// Without a string argument the previous url, at first about:blank, is loaded again.
		var s = obj as SimpleObject<string>;
		if (s != null)
			url = s.val;
		Load();
	}

    public void setFrameOffset(Rect rect)
    {
        frame.offsetMin= rect.min;
        frame.offsetMax = rect.max;
    }

    void Update()
    {

    }
    protected override void Back()
    {
        frame.gameObject.SetActive(false);
        Destroy(m_uniWebView);
        m_uniWebView = null;

        if(onClose!= null)
        {
            onClose(-1);
        }

    }

    public event BasicDelegateV<int> onClose = null;
}
