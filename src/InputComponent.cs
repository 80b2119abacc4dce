/*
 * Drives a report dialog that Awake sets up as a 100-character report form whose confirm button
 * sends the report. Each enable clears the field. Update redraws the character counter only when
 * the text changes. Confirm passes the text, cut down to the limit, to the callback, and Close
 * hides the dialog and clears the live page's overlay flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputComponent : MonoBehaviour 
{
	[SerializeField] private Text titleText;
	[SerializeField] private Text contentText;
	
	[SerializeField] private InputField inputField;
	[SerializeField] private Button cancelButton;
	[SerializeField] private Button confirmButton;
	[SerializeField] private Text leftLetter;
	
	[SerializeField] private AlleRio.LiveShowPage liveShowPage;
	
	/// <summary>
	/// This starts non-empty, so the empty text set in OnEnable differs from it and the counter is
	/// drawn on the first Update.
	/// </summary>
	private string lastInput = "!@#$%^^&*";
	
	private void Awake()
	{
		Init("举报", "举报内容支持100个字符", "请输入举报内容", 100, "确  定", SendContent);
	}
	
	private void OnEnable()
	{
		inputField.text = string.Empty;
	}
	
	/// <summary>
	/// 初始化，本方法需允许动态调用，所以调用的时候需要添加组件
	/// </summary>
	public void Init(string title, string content, string placeHolder, int limit, string confirmButtonText, BasicDelegateV<string> confirmFunc)
	{
		titleText.text = title;
		contentText.text = content;
		(inputField.placeholder as Text).text = placeHolder;
		inputField.characterLimit = limit;
		
		confirmButton.GetComponentInChildren<Text>().text = confirmButtonText;
		
		confirmButton.AddButtonClickEvent(delegate 
		{
			confirmFunc(Check(inputField.text));
		});
		cancelButton.AddButtonClickEvent(delegate 
		{
			Close();
		});
	}
	
	private void Close()
	{
		gameObject.SetActive(false);
		liveShowPage.HasWindowOverWebview = false;
	}
	
	private void Update()
	{
		RefreshLeftLetter();
	}
	

	/// <summary>
	/// Keeps only the first limit characters; with a limit of 100, a 120-character input returns
	/// its first 100.
	/// </summary>
	private string Check(string inputString)
	{
		int limit = inputField.characterLimit;//有可能超出限制，真正调用的时候需要检查
		string str = string.Empty;
		int count = 0;
		for (int i = 0; i < inputString.Length; i++)
		{
			++count;
			if (count > limit)
			{
				break;
			}
			str += inputString[i];
		}
		return str;
	}
	
	/// <summary>
	/// For "abc" with a limit of 100, the counter reads "3/100" in black; it turns red once the
	/// length passes the limit.
	/// </summary>
	private void RefreshLeftLetter()
	{
		if (inputField.text != lastInput)
		{
			lastInput = inputField.text;
			int currLength = 0;
			int limit = inputField.characterLimit;
			for (int i = 0; i < lastInput.Length; i++)
			{
				++currLength;
			}
			if (currLength > limit)
			{
				leftLetter.color = Color.red;
			}
			else
			{
				leftLetter.color = Color.black;
			}
			leftLetter.text = currLength + "/" + limit;
		}
	}
	
	private void SendContent(string content)
	{
		// Empty content is rejected with a notice and no request is sent.
		if (string.IsNullOrEmpty(content))
		{
			NotifyPanel.SendNotify("举报内容不能为空").AddOKButton(null);
			return;
		}
		string str = AlleRio.MessageHelper.GetInstance().createLiveTipOffObject(inputField.text, liveShowPage.CurrentUrl);
		
		ThreadHelperBase.GetInstance().RequestResponse(str, delegate(bool success, LitJson.JsonData dat, LitJson.JsonData send)
		{
			if(success)
			{
				// Only on success does the OK button close the dialog; after a failure the dialog
				// stays open for another try.
				NotifyPanel.SendNotify("举报成功").AddOKButton(delegate
				{
					Close();
				});
			}
			else
			{
				NotifyPanel.SendNotify("举报失败").AddOKButton(null);
			}
			return true;
		});
	}
}
