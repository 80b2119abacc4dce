/*
 * Shows a notification popup with a message, an optional self-close timer and buttons built at
 * runtime. Init sets the text and, for a positive time, starts a countdown coroutine that calls
 * Close. AddButton calls can be chained, and each cloned button runs its callback and then Close.
 * Close plays a sound, calls viewCloseDelegate and destroys the popup. A page-transfer event also
 * closes it, but only after DestroyWhenPageChange has been called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NotifyView : MonoBehaviourUICheckable
{
    //popup disappear time
    private const float disappearTime = 0.5f;

    public GameObject buttonPrefab;
    public GameObject cancelButton;
    public GameObject buttonLayout;
    public Text tipsText;
    public Text text;
    private bool autoClose;
    private bool haveButton;
    private int closeTime;
    private string notifyTag;
    private bool destroyWhenPageChange;
    public NotifyViewCloseDelegate viewCloseDelegate;



    override protected UICheck checkUIValidation(UICheck uiCheck)
    {
        // Validation fails unless the text fields and buttonLayout are present and both button
        // templates are assigned.
        return base.checkUIValidation(uiCheck).contains(text, "text").contains(tipsText, "tipsText").contains(buttonLayout,"buttonLayout")
            .and(buttonPrefab != null,"ButtonPrefab").and(cancelButton,"cancelButton");
    }

    //just set some wrap layout
    private void Awake()
    {
        MonoBehaviourPopupPanel.tryResizeRectTransform(this.gameObject);
        autoClose = false;
        haveButton = false;
        notifyTag = string.Empty;

        // The handler is registered at once, but it acts only if the destroyWhenPageChange flag is
        // set when the event fires.
        RegisterEvent(EventSignal.PageTransfered, OnPageTransfered);
    }

    private void Start()
    {
    }

    public void SetTag(string tag)
    {
        notifyTag = tag;
    }

    private void OnPageTransfered(BaseObject obj)
    {
        if(destroyWhenPageChange)
        {
            Close();
        }
    }

    public void DestroyWhenPageChange()
    {
        destroyWhenPageChange = true;
    }

    public string GetTag() { return notifyTag;}

    /// <summary>
    /// Each pass decrements closeTime, then yields frames until about one second of Time.deltaTime
    /// has passed. With t = 3, closeTime reads 2, then 1, then 0, so the popup closes about two
    /// seconds after Init.
    /// </summary>
    IEnumerator DoCountDown()
    {
        while (autoClose)
        {
            closeTime--;
            if (closeTime <= 0)
            {
                StopCoroutine("DoCountDown");
                Close();
                yield return autoClose = false;
                break;
            }
            float _tempTime = 1;
            while(_tempTime>0)
            {
                _tempTime -= Time.deltaTime;
                yield return null;
            }
        }
    }

    public void Init(string msg, float t = -1)
    {
        text.text = msg;
        //to check if there is any time configure for autoclose
        if (t <= 0)
        {
            autoClose = false;
            return;
        }
        autoClose = true;
        // The cast truncates the time, so 0.5 gives 0, which drops to -1 on the first pass and
        // closes the popup at once.
        closeTime = (int)t;
        StartCoroutine(DoCountDown());
    }

    public NotifyView AddOKButton(NotifyButtonFunc func = null)
    {
        return AddButton("确定", func);
    }
    public NotifyView AddCancelButton(NotifyButtonFunc func = null)
    {
        return AddButton("取消", func, string.Empty, true);
    }

    public NotifyView AddButton(string text, NotifyButtonFunc func = null,string pic = "",bool isCancelButton = false)
    {
        // Only the first button turns layout back on for buttonLayout; later calls skip this step.
        if (haveButton == false)
        {
            haveButton = true;
            buttonLayout.GetComponent<LayoutElement>().ignoreLayout = false;
        }
		GameObject go;
	    if(isCancelButton == false)
	    {
	        go = (GameObject)GameObject.Instantiate(buttonPrefab);
	    }
	    else
	    {
	        go = (GameObject)GameObject.Instantiate(cancelButton);
	    }
        BasicFunc.SetLayoutElementSizeBySelf(go);
	    BasicFunc.SetParent(go, buttonLayout);
        // The label goes on the first Text found in the clone or its children.
        go.GetComponentInChildren<Text>().text = text;
        // Every button closes the popup, and a given callback runs before Close.
        if(func == null)
	    {
            BasicFunc.AddButtonClickEvent(go.GetComponent<Button>(),delegate{Close();},null);
	    }
        else
	    {
            BasicFunc.AddButtonClickEvent(go.GetComponent<Button>(),delegate{func();Close();},null);
	    }
        return this;
    }

    public void SetText(string str)
    {
        text.text = str;
    }

    public void Close()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs());
        // The delegate runs before Destroy, so the listener still receives this view.
        if(viewCloseDelegate != null)
        {
            viewCloseDelegate(this);
        }
        GameObject.Destroy(this.gameObject);
    }

    public string GetNotifyTag()
    {
        return notifyTag;
    }

    public delegate void NotifyViewCloseDelegate(NotifyView view);
}
