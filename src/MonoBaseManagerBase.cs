/*
 * Shared base for managers that run server requests as ManagedTask objects and finish them with
 * BaseTaskResult payloads. In Awake a subclass gets the ThreadHelperBase singleton and its connect
 * and disconnect hooks. finishTask fills in the result, lets the common handlers mark known errors
 * as handled, clears the caller's task field and invokes the task. If no callback reports the
 * error as handled, a notice is shown. Currency checks and the shop-redirect prompt are shared by
 * instance and static callers.
 */
using System;
using LitJson;
using UnityEngine;

public class BaseTaskResult {
	public JsonData result;
    public string error_id;
    public string error_message;

    /// <summary>
    /// Set by the common handlers or by directFail to suppress the automatic error notice.
    /// </summary>
    public bool error_handled;
}

public abstract class MonoBaseManager : MonoBehaviourExtend{
	public const string ERROR_TASK_BUSY = "请稍后再试";

	protected ThreadHelperBase thb;
	/// <summary>
	/// Subclasses that override Awake must call the base, or thb stays unset and the connection
	/// hooks are never registered.
	/// </summary>
	virtual protected internal void Awake() {
		thb = Singleton<ThreadHelperBase>.GetInstance();
		RegisterEvent(EventSignal.Connected,new EventManager.EventFunc(on_connect));
		RegisterEvent(EventSignal.Disconnected,new EventManager.EventFunc(on_disconnected));
	}

	protected virtual void on_disconnected(BaseObject info)
	{

	}

	protected virtual void on_connect(BaseObject info)
	{

	}

	protected bool checkCost(JalveVia.CostData cost,bool bShowRedirectDialogue = true)
	{
		return staticCheckCost (cost, bShowRedirectDialogue);
	}

	public static bool staticCheckCost(JalveVia.CostData cost,bool bShowRedirectDialogue = true, BasicDelegateV cancelCallBack = null) {
		// Only diamond and coin are checked, and any other currency type passes. Example: a
		// 50-diamond cost with 30 diamonds shows the prompt when allowed and returns false.
		switch (cost.currencyType) {
		case CurrencyType.Diamond:
			if (Singleton<UserManager>.GetInstance ().GetPlayerInfo ().Diamand < cost.costs) {
				if(bShowRedirectDialogue)
				{showNoCurrencyDialogue (CurrencyType.Diamond, cancelCallBack);}
				return false;
			}
			break;
		case CurrencyType.Coin:
			if (Singleton<UserManager>.GetInstance ().GetPlayerInfo ().JDCoin < cost.costs) {
				if(bShowRedirectDialogue)
				{showNoCurrencyDialogue (CurrencyType.Coin, cancelCallBack);}
				return false;
			}
			break;
		}
		return true;
	}

	protected void finishTask<T,U>(ref U task, T taskResult, bool success, JsonData json) where T :BaseTaskResult where U :ManagedTask<T>
	{
		taskResult.result = json;
		if( !success)
		{
			taskResult.error_id = ThreadHelperBase.GetErrorType(json);
			taskResult.error_message = ThreadHelperBase.GetErrorMessage(json);
			handleCommonError(taskResult);
		}
		// The caller's field is nulled before invoking, so a callback that starts a new request
		// into the same field is not overwritten afterwards.
		U closuredTask = task;
		task = null;
		closuredTask.invoke(success, taskResult, delegate(bool handled){
			//自动产生错误
			if(!handled && !taskResult.error_handled && !success )
			{
				NotifyPanel.SendNotify(taskResult.error_id+"\n"+taskResult.error_message);
			}
		});
	}

	protected void finishTask<T, U>(ref U task, T result, bool success, string error_id) where T : BaseTaskResult where U : ManagedTask<T>
	{
		// A null task means nothing is pending, so a repeated finish is ignored.
		if(task == null)return;
		result.result = null;
		result.error_id = error_id;
		result.error_message = error_id;
		U closuredTask = task;
		task = null;
		// An empty error id suppresses the notice, which is how the two-argument overload fails
		// silently.
		closuredTask.invoke(success, result, delegate(bool handled){
			//自动产生错误
			if(!handled && !result.error_handled && !success && error_id != string.Empty )
			{
				NotifyPanel.SendNotify(result.error_id);
			}
		});
	}

	/// <summary>
	/// Ends a pending task as failed with no error id, so no notice is shown; no task, no effect.
	/// </summary>
	protected void finishTask<T, U>(ref U task, T result) where T : BaseTaskResult where U : ManagedTask<T>
	{
		finishTask(ref task, result, false, string.Empty);
	}

	protected void handleNoCurrencyError(BaseTaskResult result) {
		// Example: 'no_currency_coin' opens the coin prompt, while 'no_currency_diamond' or a bare
		// 'no_currency' opens the diamond prompt. Other suffixes stay unhandled.
		if(result.error_id.StartsWith("no_currency"))
		{
			if(result.error_id.EndsWith("coin"))
			{
				result.error_handled = true;
				showNoCurrencyDialogue(CurrencyType.Coin);
			}
			else if(result.error_id.EndsWith("diamond"))
			{
				result.error_handled = true;
				showNoCurrencyDialogue(CurrencyType.Diamond);
			}
            else if (result.error_id == "no_currency")
            {
                result.error_handled = true;
                showNoCurrencyDialogue(CurrencyType.Diamond);
            }
		}
		
	}

	protected void handleConnectError(BaseTaskResult result) {
		// Timeouts and not-connected errors are only marked handled, so they raise no generic
		// notice.
		if (result.error_id.StartsWith ("timeout")) {
			result.error_handled = true;
		} else if (result.error_id.StartsWith ("not_connected")) {
			result.error_handled = true;
		}
	}

	protected static void showNoCurrencyDialogue (CurrencyType t, BasicDelegateV cancelCallBack = null) {
		switch (t) {
			case CurrencyType.Coin:
			NotifyPanel.SendNotify("没有足够的金币\n是否要购买", 10).AddOKButton(() => {
					// OK opens the shop on the matching tab, and Cancel runs the optional
					// callback.
					Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.SHOP_PAGE, new ShopPage.ArgStruct("Shop_Coin"));
				}).AddCancelButton(() =>{
					if(cancelCallBack != null)
					{cancelCallBack();}
				});
				break;
			case CurrencyType.Diamond:
			NotifyPanel.SendNotify("没有足够的钻石\n是否要购买", 10).AddOKButton(() => {
					Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.SHOP_PAGE, new ShopPage.ArgStruct("Shop_Diamond"));
				}).AddCancelButton(() =>{
					if(cancelCallBack != null)
					{cancelCallBack();}
				});
				break;
		}
	}

	protected void handleCommonError(BaseTaskResult result)
	{
		handleNoCurrencyError (result);
		handleConnectError (result);
	}

	protected ManagedTask<T> directFail<T>(T result, string err, bool handled) where T: BaseTaskResult, new()  {
		ManagedTask<T> task = new ManagedTask<T> ();
		// The returned task is already invoked with a failure, so any callback attached later runs
		// at once. No after-invoke hook is passed, so no automatic notice appears.
		if(result == null) result = new T();
		result.error_handled = handled;
		result.error_id = err;
		result.error_message = err;
		task.invoke (false, result);
		return task;
	}
}
