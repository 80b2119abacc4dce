/*
 * Shows the app and asset bundle versions, plus the disk space used by the dance video download
 * folder, and lets the user wipe that folder. The folder path and its size are worked out again
 * each time the panel is enabled. Deleting broadcasts DeleteAllDanceVideo, which SongManagePage
 * listens for to rebuild its song list.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonitorAboutPanel : MonoBehaviourExtend {
	[SerializeField]
	Text versionText;
	[SerializeField]
	Text bundleVersionText;
	[SerializeField]
	Text localSize;
	[SerializeField]
	Button deleteButton;

	string m_folderPath;
	
	private void Awake() {
		deleteButton.onClick.AddListener(DeleteAll);
	}
	
	void Start() {
		versionText.text = VersionManager.GetInstance().GetVersion();
		bundleVersionText.text = VersionManager.GetInstance().GetAssetBundleVersion();
	}
	
	private void OnEnable() {
		SetVideoFolder();
		CalcTotalSize();
	}

	void SetVideoFolder() {
		// Asks for the download path of an empty song ID; the directory of that path is what gets
		// measured and deleted below.
		string filePath = VideoDownloadHelper.GetInstance().GetVideoAbsoluteDownloadPath(string.Empty, GameType.DANCE);
		m_folderPath = FileManager.GetDirectory(filePath);
	}
	
	void CalcTotalSize() {
		if (string.IsNullOrEmpty(m_folderPath)) {
			return;
		}
		
		long folderSize = FileManager.GetFolderSize(m_folderPath);
		localSize.text = BasicFunc.GetFileSizeString(folderSize, "{0} {1}");
	}

	void DeleteAll() {
		if (string.IsNullOrEmpty(m_folderPath)) {
			return;
		}
		
		FileManager.DeleteDirectory(m_folderPath);
		CalcTotalSize();
		EventManager.GetInstance().SendEvent(EventSignal.DeleteAllDanceVideo, null, false);
	}
}
