/*
 * Reads a room number from the keyboard or a QR code and sends a link-screen message for it. Awake
 * wires the buttons and sets the basic game mode. Start opens the help page unless the local
 * no-prompt flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinkIDInput : MonoBehaviourPanel
{
	[SerializeField] private Button showHelpButton;
	[SerializeField] private Button backButton;
	[SerializeField] private NumberInput numberInput;
	[SerializeField] private GameObject downLoadUrlPanel;
	[SerializeField] private Text appDownloadText;
	
	private void Awake () 
	{
		showHelpButton.AddButtonClickEvent(ShowHelpPage);
		backButton.AddButtonClickEvent(Back);
		numberInput.inputDelegate = OnNumberInput;
		appDownloadText.text = AppDownloadHelper.GetInstance().GetAppDownloadAddress();
		downLoadUrlPanel.SetActive(false);
		AlleRio.GameManager.GetInstance().SetGameMode(GameMode.BASIC);
	}
	
	private void Start()
	{
		if (!LocalInfo.GetBool("noPromptDownloadMonitor"))
		{
			ShowHelpPage();
		}
	}
	
	private void OnNumberInput(string text, NumberInput.INPUT_TYPE type)
	{
		// Scanning is cancelled first and restarts only from the error notice's OK button.
		numberInput.CancelScan();
		text = PolishText(text, type);
		int id;
		
		// Text that fails to parse, such as "12a" or an empty string, shows the error notice
		// instead of linking.
		bool result = int.TryParse(text, out id);
		if (result)
		{
			LinkMonitor(id);
		}
		else
		{
			NotifyPanel.SendNotify("请输入正确的房间号").AddOKButton(numberInput.Scan);
		}
	}
	
	/// <summary>
	/// An input type other than keyboard or QR code yields an empty string, which fails to parse
	/// and so shows the error notice.
	/// </summary>
	private string PolishText(string str, NumberInput.INPUT_TYPE type)
	{
		string resultStr = string.Empty;
		switch (type)
		{
		case NumberInput.INPUT_TYPE.KEYBOARD:
			resultStr = str;
			break;
		case NumberInput.INPUT_TYPE.QRCODE:
			resultStr = LinkIDScanHelper.GetLinkIDByQRCode(str);
			break;
		}
		return resultStr;
	}
	
	public void LinkMonitor(int id)
	{
		ConnectionManager.GetInstance().SendMsg(AlleRio.MessageHelper.GetInstance().createLinkScreenObject(id, string.Empty, string.Empty));
	}
	
	private void ShowHelpPage()
	{
		PageController.GetInstance().transferToNewPage(PageEnum.GET_MONITOR_HELP);
	}
	
	override public void AskBack()
	{
		Back();
	}
}
