/*
 * Base behaviour for UI pages. If needBackButton is set, Awake wires the serialized back button to
 * Back, which plays a sound and asks the PageController singleton to go back. StartReady hands out
 * one shared yield instruction. Panels that override NeedReady to return true hold waiting
 * coroutines until PanelIsReady runs, and OnDestroy also releases them. ShieldTouch blocks input
 * through a CanvasGroup that is found or added on first use. The lifecycle hooks are empty so
 * subclasses can override them, and the validation override requires the back button to sit under
 * the panel when it is used.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MonoBehaviourPanel : MonoBehaviourUICheckable
{
	/// <summary>
	/// keepWaiting is the inverse of ready, so a coroutine doing yield return on this instance
	/// stays suspended until SetReady(true) is called.
	/// </summary>
	public class PanelReady : CustomYieldInstruction
	{
		private bool ready = true;

		public override bool keepWaiting
		{
			get
			{
				return !this.ready;
			}
		}

		public PanelReady()
		{
		}

		public void SetReady(bool val)
		{
			this.ready = val;
		}

		public bool IsReady()
		{
			return this.ready;
		}
	}

	[SerializeField]
	protected Button baseBackButton;

	/// <summary>
	/// Not serialized, so only code sets it, and it must already be true when Awake runs or no
	/// click handler is added.
	/// </summary>
	[NonSerialized]
	protected bool needBackButton;

	private CanvasGroup canvasGroup;

	protected bool dontDestroyWhenLeave;

	protected MonoBehaviourPanel.PanelReady panelReady;

	protected virtual void Back()
	{
		SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMCmUiMainValidBackOs());
		Singleton<PageController>.GetInstance().back();
	}

	protected virtual void Awake()
	{
		if (this.needBackButton)
		{
			BasicFunc.AddButtonClickEvent(this.baseBackButton, new BasicFunc.ButtonClickFunc(this.Back), null);
		}
	}

	protected virtual bool NeedReady()
	{
		return false;
	}

	/// <summary>
	/// The instruction is created once and reused by later calls. It starts ready unless NeedReady
	/// is true, so panels that need no preparation never block a waiter.
	/// </summary>
	public MonoBehaviourPanel.PanelReady StartReady()
	{
		if (this.panelReady == null)
		{
			this.panelReady = new MonoBehaviourPanel.PanelReady();
			this.panelReady.SetReady(!this.NeedReady());
		}
		return this.panelReady;
	}

	/// <summary>
	/// Creates the instruction if StartReady has not run yet, so a later StartReady returns one
	/// that is already ready.
	/// </summary>
	protected void PanelIsReady()
	{
		if (this.panelReady == null)
		{
			this.panelReady = new MonoBehaviourPanel.PanelReady();
		}
		this.panelReady.SetReady(true);
	}

	/// <summary>
	/// When NeedReady is false this is always true; otherwise it needs an instruction that has been
	/// marked ready.
	/// </summary>
	public bool IsReady()
	{
		return !this.NeedReady() || (this.panelReady != null && this.panelReady.IsReady());
	}

	private void CreateCanvasGroup()
	{
		CanvasGroup component = base.GetComponent<CanvasGroup>();
		if (component != null)
		{
			this.canvasGroup = component;
			return;
		}
		this.canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
	}

	/// <summary>
	/// Any pending delayed restore is stopped first, so the latest call wins. For example,
	/// ShieldTouch(true, 0.5f) blocks input for half a second, while the default -1 keeps it
	/// blocked until ShieldTouch(false).
	/// </summary>
	public void ShieldTouch(bool val, float resumeTime = -1f)
	{
		if (this.canvasGroup == null)
		{
			this.CreateCanvasGroup();
		}
		this.canvasGroup.interactable = !val;
		// In Unity, stopping by name only affects coroutines started by name, which is why the
		// start below also uses the string form.
		base.StopCoroutine("RemoveShieldDelay");
		if (val && resumeTime >= 0f)
		{
			base.StartCoroutine("RemoveShieldDelay", resumeTime);
		}
	}

	private IEnumerator RemoveShieldDelay(float t)
	{
		yield return new WaitForSeconds(t);
		this.ShieldTouch(false, -1f);
		yield break;
	}

	public bool DontDestroyWhenLeave()
	{
		return this.dontDestroyWhenLeave;
	}

	public virtual void SendArg(BaseObject obj)
	{
	}

	public virtual void OnPageRefresh(object obj = null)
	{
	}

	public virtual void OnPageEnter(object obj = null)
	{
	}

	public virtual void OnPageLeave(object obj = null)
	{
	}

	public virtual void OnPageSink(object obj = null)
	{
	}

	public virtual void OnPageBack(object obj = null)
	{
	}

	private MonoBehaviourUICheckable.UICheck checkBasic(MonoBehaviourUICheckable.UICheck uiCheck)
	{
		if (this.needBackButton)
		{
			uiCheck.contains(this.baseBackButton, "BaseBackButton");
		}
		return uiCheck;
	}

	protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
	{
		return this.checkBasic(uiCheck);
	}

	public virtual void AskBack()
	{
	}

	public void AskQuit()
	{
		GlobalBehaviour.ZenvaLorSDKManager.NtOpenExitView();
	}

	protected virtual void OnDestroy()
	{
		base.OnDestroy();
		// Marks the panel ready so no coroutine stays stuck on StartReady after the panel is gone.
		this.PanelIsReady();
	}
}
