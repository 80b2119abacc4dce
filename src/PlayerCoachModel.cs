/*
 * One coach card in the coach-selection list. Init stores the song, the 1-based coach index and
 * the total coach count, then loads the coach image. SetSelectEffect toggles the highlight, the
 * scale and the layout width together, with the scale chosen by GetCoachScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerCoachModel : MonoBehaviour
{
	private const float UNSELECT_SCALE = 0.47f;

	private const float UNSELECT_SCALE_1or2P = 0.57f;

	private const float SELECT_SCALE = 0.62f;

	private const float SELECT_SCALE_1or2P = 0.75f;

	[SerializeField]
	private Text coachTxt;

	[SerializeField]
	private Image coachImage;

	[SerializeField]
	private Image selectEffectImage;

	[SerializeField]
	private GameObject lightEffect;

	[SerializeField]
	private Button selectButton;

	[SerializeField]
	private GameObject scaleContainer;

	[HideInInspector]
	public Button btnSelect;

	[HideInInspector]
	public int coachIndex;

	[HideInInspector]
	public string songID;

	private int coachCount;

	private LayoutElement le;

	private void Awake()
	{
		this.btnSelect = this.selectButton;
		// The LayoutElement is added at runtime so SetSelectEffect can set the preferred width:
		// 300 when selected, 200 otherwise.
		this.le = base.gameObject.AddComponent<LayoutElement>();
	}

	private void Start()
	{
		this.coachTxt.text = string.Empty;
	}

	private void Update()
	{
	}

	public void Init(string songID, int coachIndex, int coachCount)
	{
		this.songID = songID;
		this.coachIndex = coachIndex;
		this.coachCount = coachCount;
		string songCoachImage = Singleton<SongData>.GetInstance().getSongCoachImage(songID, coachIndex);
		BasicFunc.LoadImage(this.coachImage, songCoachImage, true);
	}

	public void SetSelectEffect(bool isSelected)
	{
		this.selectEffectImage.gameObject.SetActive(isSelected);
		this.lightEffect.SetActive(isSelected);
		BasicFunc.SetScale(this.scaleContainer, this.GetCoachScale(isSelected));
		this.le.preferredWidth = (float)((!isSelected) ? 200 : 300);
	}

	private float GetCoachScale(bool selected)
	{
		// Songs with one or two coaches get larger scales: 0.75 selected and 0.57 unselected.
		// Songs with three or more get 0.62 and 0.47. These are the same values as the named
		// constants above.
		if (selected)
		{
			if (this.coachCount <= 2)
			{
				return 0.75f;
			}
			return 0.62f;
		}
		else
		{
			if (this.coachCount <= 2)
			{
				return 0.57f;
			}
			return 0.47f;
		}
	}
}
