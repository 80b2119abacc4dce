using UnityEngine;
using UnityEngine.UI;

namespace SolnoNor
{
/// <summary>
/// 道次指示面板
/// </summary>
public class GameInfoShowPanel : MonoBehaviourExtend {

	[SerializeField] private Text readyText;
	[SerializeField] private Text songNameText;
	[SerializeField] private Text coachIDText;
	private long startPlayingTimeMs;

	// Use this for initialization
	void Start () {
		this.readyText.text = string.Empty;
		this.songNameText.text = string.Empty;
		this.coachIDText.text = string.Empty;
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable () {
		Init();
	}

	public void Init()
	{
	}
}
}
