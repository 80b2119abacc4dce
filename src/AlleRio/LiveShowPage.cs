/*
 * Shows live streaming web pages inside a rectangle of the UI, with a tab bar that picks between
 * two fixed sites and a back tab for moving back within a site. Start fills the tab list. A tab
 * selection loads its URL through RefreshLiveShow, which works out the rectangle's screen insets,
 * creates the web view on first use and then loads the page. When a page finishes loading, the
 * code decides whether the back tab replaces the tab bar, and the back button either goes back in
 * history or reloads the selected site. Update hides the web rect while login is unsettled or a
 * window sits over it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlleRio;
using UnityEngine.Networking;
using JalveVia;
using ZenvaLorProtocol;

namespace AlleRio
{
	public class LiveShowPage : MonoBehaviourPanel
	{
        public const string LIVE_CC_NAME = "CC直播";
		public const string LIVE_CC_PATH = "ArtWorks/UI/Page_slice/1stScreen/private/TVshow/ccLogo.png";
        public const string LIVE_CC_URL = "http://live-a.example/act/m/daily/dance/";
        public const string LIVE_BOBO_NAME = "BoBo";
        public const string LIVE_BOOB_PATH = "ArtWorks/UI/Page_slice/1stScreen/private/TVshow/bobologo.png";
        public const string LIVE_BOBO_URL = "http://live-b.example/special/dance/";

        /// <summary>
        /// One tab entry: a display name, an icon path for the tab image, and the page to load. The
        /// constructor takes pic before url, which is not the order of the fields.
        /// </summary>
        private class WebUrlData
        {
            public string name;
            public string url;
            public string pic;
            public WebUrlData(string name, string pic, string url) { this.name = name; this.url = url; this.pic = pic; }
        }
        /// <summary>
        /// Built in Start and handed to the tab panel, so the item data the handlers receive are
        /// these objects, cast back with as.
        /// </summary>
        private List<WebUrlData> m_webUrlData;

        [SerializeField]private RectTransform m_webRect;
		[SerializeField]private UnityEngine.UI.Button m_liveBtn;
		[SerializeField]private UnityEngine.UI.Button m_GameBtn;
		[SerializeField]private UnityEngine.UI.Button m_starBtn;
        [SerializeField]private ListPanel m_CCBoboTab;
        [SerializeField]private RectTransform m_tabBack;
        [SerializeField]private UnityEngine.UI.Button m_buttonBack;
		[SerializeField]private UnityEngine.UI.Button m_buttonTipoff;
		[SerializeField]private GameObject m_tipoffPopup;

        /// <summary>
        /// Created lazily by checkWebPage on the web rect's object and null until the first
        /// RefreshLiveShow, so the members that use it outside that path test for null first.
        /// </summary>
        private UniWebView m_uniWebView;
        /// <summary>
        /// Set to true by the tipoff button, and while it is true Update keeps the web rect hidden
        /// so the popup is not drawn under the web view. Only the property clears it.
        /// </summary>
        private bool m_hasWindowOverWebview = false;

        public bool HasWindowOverWebview
        {
            set { m_hasWindowOverWebview = value; }
            get { return m_hasWindowOverWebview; }
        }

		/// <summary>
		/// Returns an empty string until a web view has been created.
		/// </summary>
		public string CurrentUrl
		{
			get
			{
				if (m_uniWebView != null)
				{
					return m_uniWebView.currentUrl;
				}

				return string.Empty;
			}
		}

		protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
		{
            return base.checkUIValidation(uiCheck)
                       .contains("webRect", m_webRect)
                       .contains("liveBtn", m_liveBtn)
                       .contains("GameBtn", m_GameBtn)
                       .contains("CCBoboTab", m_CCBoboTab)
                       .contains("StartBtn", m_starBtn)
                       .contains("TabBack", MonoBehaviourUICheckable.checkUI(m_tabBack)
                                                                    .contains("ButtonBack", m_buttonBack));
		}

		protected override void Awake()
		{
			base.Awake();

			BasicFunc.AddButtonClickEvent(m_liveBtn, delegate ()
					{
					});

			BasicFunc.AddButtonClickEvent(m_GameBtn, delegate ()
			{
				SwitchToHomePage();
			});
			BasicFunc.AddButtonClickEvent(m_starBtn, delegate ()
			{
                SwitchToTVPage();
			});

            // Init tab bar
            m_CCBoboTab.onItemSelectChanged += M_CCBoboTab_onItemSelectChanged;
            m_CCBoboTab.onItemCreated += M_CCBoboTab_onItemCreated;

            BasicFunc.AddButtonClickEvent(m_buttonBack, webBack);
            // The page opens with the tab bar showing and the back tab hidden, and
            // decideToShowBackTab swaps them after loads.
            m_CCBoboTab.gameObject.SetActive(true);
            m_tabBack.gameObject.SetActive(false);
			BasicFunc.AddButtonClickEvent(m_buttonTipoff, OnTipoffButtonClick);
        }
        /// <summary>
        /// Restores the tab bar, then steps back in the web history when there is any; otherwise it
        /// reloads the selected site's start URL.
        /// </summary>
        void webBack()
        {
            m_tabBack.gameObject.SetActive(false);
            m_CCBoboTab.gameObject.SetActive(true);
            if (m_uniWebView != null && m_uniWebView.CanGoBack())
            {
                m_uniWebView.GoBack();
            }
            else
            {
                var itemData = m_CCBoboTab.selectedData as WebUrlData;
                RefreshLiveShow(itemData.url);
            }
        }

        /// <summary>
        /// Gives each created tab its icon path, and leaves alone items that have no ImageTab or
        /// whose data is not a WebUrlData.
        /// </summary>
        void M_CCBoboTab_onItemCreated(object itemData, GameObject item)
        {
            var webUrlData = itemData as WebUrlData;
            var imageTab = item.GetComponent<JalveVia.ImageTab>();
            if (imageTab == null || webUrlData == null)
                return;
            
            imageTab.ImagePath = webUrlData.pic;
        }
        /// <summary>
        /// Puts the chosen site's name on the back button, so the back tab shows which site it
        /// returns to, and then loads that site.
        /// </summary>
        void M_CCBoboTab_onItemSelectChanged(object itemData, GameObject item)
        {
            var webUrlData = itemData as WebUrlData;
            if (webUrlData == null)
                return;
            
            m_buttonBack.GetComponentInChildren<Text>().text = webUrlData.name;

            RefreshLiveShow(webUrlData.url);
        }
		
		private void Start()
		{
            m_webUrlData = new List<WebUrlData>();
            m_webUrlData.Add(new WebUrlData(LIVE_CC_NAME, LIVE_CC_PATH, LIVE_CC_URL));
            m_webUrlData.Add(new WebUrlData(LIVE_BOBO_NAME, LIVE_BOOB_PATH, LIVE_BOBO_URL));
            m_CCBoboTab.setDataList(m_webUrlData);
            m_CCBoboTab.setSelectedItem(0);
		}

		/// <summary>
		/// In demo mode the web rect is left as it is. Otherwise it is shown only when the player
		/// is logged in, no reconnect or response is pending, and no window covers it. This check
		/// runs every frame.
		/// </summary>
		private void Update()
		{
			if (GlobalBehaviour.IsDemo)
			{
				return;
			}

			if (GlobalBehaviour.LoginManager.isWaitingReconnectOrResponse || !GlobalBehaviour.LoginManager.isLoggedIn || m_hasWindowOverWebview)
			{
				m_webRect.gameObject.SetActive(false);
			}
			else
			{
				m_webRect.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Fits the web view to m_webRect and then acts on url: null reloads the current page, a
		/// non-empty string loads that address, and an empty string disables the view.
		/// </summary>
		private void RefreshLiveShow(string url)
		{
			RectTransform tf = m_webRect.GetComponent<RectTransform>();
			Vector3[] corners = new Vector3[4];
			// Unity fills the corners as bottom-left, top-left, top-right and bottom-right, so
			// corners[0] gives the left and bottom edges and corners[2] gives the right and top
			// edges.
			tf.GetWorldCorners(corners);
			Canvas canvas = tf.GetComponentInParent<Canvas>();
			Camera cam = canvas.worldCamera;

			// The view and projection map corners to clip space (-1..1); x*0.5+0.5 gives 0..1 of the
			// screen, e.g. x = -0.8 gives left = 0.1.
			Matrix4x4 viewProj = cam.projectionMatrix * cam.worldToCameraMatrix;
			corners[0] = viewProj.MultiplyPoint(corners[0]);
			corners[1] = viewProj.MultiplyPoint(corners[1]);
			corners[2] = viewProj.MultiplyPoint(corners[2]);
			corners[3] = viewProj.MultiplyPoint(corners[3]);

			var left = corners[0].x * 0.5f + 0.5f;
			var bottom = corners[0].y * 0.5f + 0.5f;

			var right = corners[2].x * 0.5f + 0.5f;
			var top = corners[2].y * 0.5f + 0.5f;

			var scale = UniWebViewHelper.screenScale;

			// Insets are pixel distances from each screen edge, divided by the screen scale and
			// truncated. For example, a screen height of 1000 and top 0.9 give 100.5, which with
			// scale 2 becomes 50.
			var insetTop = Screen.height * (1 - top) + 0.5f;
			var insetBottom = Screen.height * bottom - 0.5f;
			var insetLeft = Screen.width * left + 0.5f;
			var insetRight = Screen.width * (1 - right) - 0.5f;

			insetTop = (int)(insetTop / scale);
			insetBottom = (int)(insetBottom / scale);
			insetLeft = (int)(insetLeft / scale);
			insetRight = (int)(insetRight / scale);
                        
			// This call has to come before the insets are assigned, because on the first call it
			// is what creates m_uniWebView.
			checkWebPage();

			m_uniWebView.insets = new UniWebViewEdgeInsets((int)insetTop, (int)insetLeft, (int)insetBottom, (int)insetRight);
            if (url == null)
            {
                m_uniWebView.enabled = true;
                m_uniWebView.Reload();

            }else if (url != string.Empty)
            {
                m_uniWebView.enabled = true;
                m_uniWebView.Load(url);
                // Loading a fresh site hides the back tab, and decideToShowBackTab shows it again
                // after the load if there is history to return to.
                m_tabBack.gameObject.SetActive(false);
            }else
            {
                m_uniWebView.enabled = false;
            }
		}

		/// <summary>
		/// Adds the web view component once and wires up its events. Later calls find it already
		/// set and do nothing.
		/// </summary>
		void checkWebPage()
		{
			if (m_uniWebView == null)
			{
				m_uniWebView = BasicFunc.AddComponentIfNo<UniWebView>(m_webRect.gameObject);
				// The view's own back button is turned off, so back navigation goes through
				// m_buttonBack and webBack.
				m_uniWebView.backButtonEnable = false;
				m_uniWebView.immersiveMode = true;

				m_uniWebView.OnWebViewShouldClose += M_uniWebView_OnWebViewShouldClose;
                m_uniWebView.OnLoadComplete += M_uniWebView_OnLoadComplete;
			}
		}

        private void M_uniWebView_OnLoadComplete(UniWebView webView, bool success, string errorMessage)
        {
            decideToShowBackTab();
        }

        /// <summary>
        /// Shows the back tab instead of the tab bar only when the current address differs from the
        /// loaded url and the history can go back. In every other case the tab bar is shown.
        /// </summary>
        void decideToShowBackTab()
        {
            if (m_uniWebView == null) return;

            if (m_uniWebView.currentUrl != m_uniWebView.url 
                && m_uniWebView.CanGoBack())
            {
                m_tabBack.gameObject.SetActive(true);
                m_CCBoboTab.gameObject.SetActive(false);
            }
            else
            {
                m_tabBack.gameObject.SetActive(false);
                m_CCBoboTab.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Returning false keeps the web view open when it asks to close.
        /// </summary>
        private bool M_uniWebView_OnWebViewShouldClose(UniWebView webView)
        {
			return false;
		}

		private void SwitchToTVPage()
		{
			PageController.GetInstance().replaceTopPage(PageEnum.TV_SHOW_PAGE);
		}

		private void SwitchToHomePage()
		{
			SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
			PageController.GetInstance().backToPage(PageEnum.HOME, false);
		}

		private void SetButtonState(GameObject go, bool highlight)
		{
			go.transform.GetChild(0).gameObject.SetActive(!highlight);
			go.transform.GetChild(1).gameObject.SetActive(highlight);
		}

		private void OnEnable()
		{
			SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
		}

		private void CloseWebView()
		{
			if (m_uniWebView != null)
			{
				m_uniWebView.enabled = false;
			}
		}

		private void ReloadWebView()
		{
			if (m_uniWebView != null)
			{
				m_uniWebView.enabled = true;
			}
		}

		/// <summary>
		/// The web view is disabled when the app pauses and enabled again when it resumes. Nothing
		/// happens if the view has not been created yet.
		/// </summary>
		private void OnApplicationPause(bool val)
		{
			if (val)
			{
				CloseWebView();
			}
			else
			{
				ReloadWebView();
			}
		}

		/// <summary>
		/// Raising this flag makes Update hide the web view on the next frame, while the popup is
		/// open.
		/// </summary>
		private void OnTipoffButtonClick()
		{
			m_hasWindowOverWebview = true;
			m_tipoffPopup.SetActive(true);
		}
	}
}
