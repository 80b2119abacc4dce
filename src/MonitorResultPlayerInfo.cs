/*
 * Drives one result row: SetPlayerInfo fills it by rank and group size, and the parent
 * MonitorPlayerResult then runs its animations. Groups within the visible cap are colored from a
 * GameResultColorPanel, and rank 1 gets a crown. Longer lists get a background, score text and
 * stars, and rows of rank 8 or better stay hidden until their fly-in. PlayAnimation leads to
 * PlayScorebarAnimation, which grows the bar while ScoreNumberAnimation counts the score up and
 * lights stars as each threshold passes. Rank 1 also plays the star, gauge and ending sounds and
 * calls back into the parent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using JalveVia;
public class MonitorResultPlayerInfo : MonoBehaviourExtend
{
	const float beatTime = 0.625f;

	/// <summary>
	/// Rows scoring below this hide their line light, and only a rank-1 score above it plays the
	/// gauge sounds.
	/// </summary>
	private const int lowScore = 1000;

	[SerializeField]
	private Text rankText;
	[SerializeField]
	private Image image;

	[SerializeField]
	private Image crownImage;
	[SerializeField]
	private Image crownEffect;
	[SerializeField]
	private Image crownLight;

	[SerializeField]
	private Image colorBGImage;
	[SerializeField]
	private Image effectLightImage0;
	[SerializeField]
	private Image effectLightImage1;
	[SerializeField]
	private Image colorBGLightImage;
	[SerializeField]
	private Image colorNameBarImage;
	[SerializeField]
	private Image colorNameBarLightImage;
    [SerializeField]
	private Image colorLineImage;
    [SerializeField]
	private Image bgLineImage;
	[SerializeField]
	private GameObject colorPanel;
    GameResultColorPanel colorInfo;

	[SerializeField]
	private Text playerNameText;
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Text scoreText1;

	[SerializeField]
	private GameObject[] starList;
	[SerializeField]
	private Button addButton;

	[SerializeField]
	private GameObject scorebar;
	[SerializeField]
	private int scorebarMaxLength;

	[SerializeField]
	private Animator resultAnimator;

    [SerializeField]
    private GameObject lineLight;
	int m_score = 0;
	int m_rankIndex;
	int m_starCount = 0;
	int m_playerCounts = 0;

	/// <summary>
	/// Set to 8 only for lists above the visible cap; it stays 0 otherwise.
	/// </summary>
	int m_flyinPlayerCount = 0;
	MonitorPlayerResult m_monitorPlayerResult;

	/// <summary>
	/// Set by ContinueAnim so that a later PauseAnim no longer freezes the animator.
	/// </summary>
	bool pauseFlag;

	void Awake()
	{
		if(colorPanel != null)
			colorInfo = colorPanel.GetComponent<GameResultColorPanel>();
	}

	/// <summary>
	/// Stores rank, star count, group size and parent first, because the layout, effects and later
	/// animations read them. The player's head icon and name arrive later through PlayersCache.
	/// </summary>
	public void SetPlayerInfo(PlayerGameResultData data, int rankIndex, int playerCounts, MonitorPlayerResult monitorPlayerResult)
	{
		m_rankIndex = rankIndex;
		m_starCount = GameRule.GetStarByScore(data.score);
		m_playerCounts = playerCounts;
		m_monitorPlayerResult = monitorPlayerResult;

        SetLayoutPosition();

		if (rankText != null)
		{
            rankText.text = data.rank.ToString();
		}

		if (data.score < lowScore && lineLight != null)
		{
			lineLight.SetActive(false);
		}

        // Only groups within the cap keep the score for the count-up animation; longer lists write
        // the score text and stars straight away.
        if (playerCounts <= GameRule.MAX_VISIBLE_AVATAR)
        {
            SetLessThanForPlayerEffect(rankIndex, data.playerID);
            m_score = data.score;
        }
        else
        {
            SetBG(rankIndex, data.playerID);
            scoreText.text = data.score.ToString();
            if (scoreText1)
            {
                scoreText1.text = data.score.ToString();
            }
            SetStar(data.score);

            // Ranks 1 to 8 start hidden and are shown by FlyIn; lower ranks stay visible and only
            // play the idle entrance.
            m_flyinPlayerCount = 8;
            if (m_rankIndex <= m_flyinPlayerCount)
            {
                gameObject.SetActive(false);
            }
        }

		Singleton<PlayersCache>.GetInstance().GetPlayerInfo(data.playerID, OnPlayerInfoGet);
	}

    /// <summary>
    /// Only long lists place rows by hand: y = -45 - 95 × (rank - 1), so rank 3 sits at -235.
    /// </summary>
    private void SetLayoutPosition()
	{
		if (m_playerCounts > GameRule.MAX_VISIBLE_AVATAR)
		{
			gameObject.SetY(-45 + -95 * (m_rankIndex - 1));
		}
	}

	private void OnPlayerInfoGet(PlayerInfoBase info)
	{
		BasicFunc.LoadImage(image, AvatarHelper.GetAvatarHeadIcon(info));
		playerNameText.text = info.playerName;
	}
	
	protected virtual void SetBG(int rank, string playerID)
	{
		
	}

    /// <summary>
    /// Colors the row by rank from the color panel's lists, reading each list only when rank - 1 is
    /// within its length. Rank 1 gets a white name bar and rank text, its colored background and
    /// light, and the crown. Other ranks instead show the background line, tinted with their
    /// name-bar color.
    /// </summary>
    private void SetLessThanForPlayerEffect(int rank, string playerID)
    {
        int index = 0;
		index = rank - 1;
		if (rankText != null)
		{
			rankText.text = rank.ToString();
				
			if(index < colorInfo.colorBGList.Length)
				rankText.color = colorInfo.colorBGList[index];
		}
			
		int temp = rank - 1;
		if(index < colorInfo.colorBGList.Length)
		{
			colorBGImage.color = colorInfo.colorBGList[index];
			
			if(effectLightImage0 != null)
				effectLightImage0.color = colorBGImage.color;
			if(effectLightImage1 != null)
				effectLightImage1.color = colorBGImage.color;
		}
			
		if(index < colorInfo.colorBGLightList.Length)
			colorBGLightImage.color = colorInfo.colorBGLightList[index];
			
		if(index < colorInfo.colorNameBarList.Length)
			colorNameBarImage.color = colorInfo.colorNameBarList[index];
			
		colorNameBarLightImage.color = colorInfo.colorGray;
		
		if(temp == 0)
		{
			colorNameBarImage.color = colorInfo.colorWhite;
			if(rankText != null)
				rankText.color = colorInfo.colorWhite;
		}
			
        colorLineImage.color = colorInfo.colorWhite;

        colorBGImage.gameObject.SetActive(temp == 0);
        colorBGLightImage.gameObject.SetActive(temp == 0);
        if(bgLineImage != null)
		{
            bgLineImage.gameObject.SetActive(!(temp == 0));
			if(index < colorInfo.colorNameBarList.Length)
				bgLineImage.color = colorInfo.colorNameBarList[index];
		}
		crownImage.gameObject.SetActive(temp == 0);
		if(crownEffect != null)
			crownEffect.gameObject.SetActive(temp == 0);
		if(crownLight != null)
			crownLight.gameObject.SetActive(temp == 0);
    }

    /// <summary>
    /// Shows the first n stars, with n taken from the score, and hides the rest. A star lit for the
    /// first time plays the star sound on rank 1. When that count reaches the row's final star
    /// count, the ending sound is scheduled 1.25 s later. With needAnimation, each new star plays
    /// its animation, using getlaststar at five, and the row animator plays its score glow.
    /// </summary>
    private void SetStar(int score, bool needAnimation = false)
    {
        int count = GameRule.GetStarByScore(score);
        for (int i = 0; i < starList.Length; ++i)
        {
            GameObject star = starList[i].gameObject;
            if (i >= count)
            {
                star.SetActive(false);
            }
            else if (!star.activeSelf)
            {
                star.SetActive(true);
                if (m_rankIndex == 1)
                {
                    SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetStarAudio(count), false, false);
                    if (count == m_starCount)
                    {
                        Invoke("PlayEndingSfx", 1.25f);
                    }
                }
                if (needAnimation)
                {
                    Animator anim = star.GetComponent<Animator>();
                    if (anim != null)
                    {
                        if (count == 5)
                            anim.SetTrigger("getlaststar");
                        else
                            anim.SetTrigger("getstar");
                    }
                }
            }
        }

        if (needAnimation && resultAnimator != null)
        {
            resultAnimator.SetTrigger("getstar");
            if (m_rankIndex == 1)
                resultAnimator.SetTrigger("scoreglow");
            else
                resultAnimator.SetTrigger("scoreglow2");
        }
    }


    /// <summary>
    /// For rank 1 above the low score, the two gauge sounds start together; the bar itself starts
    /// 0.48 s later.
    /// </summary>
    public void PlayAnimation()
    {
        if (m_rankIndex == 1 && m_score > lowScore)
        {
            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMWebMusRivalRecapGaugeOs(), false, false);
            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMCmUiRecapGauge(), false, false);
		}
		Invoke("PlayScorebarAnimation", 0.48f);
    }

    private void PlayScorebarAnimation()
    {
        // Hides every star first so the count-up can light them again one threshold at a time.
        SetStar(0);
        // The fill lasts half a second per thousand points, so a score of 8000 takes 4 s; the
        // bar's target width is score / max score × scorebarMaxLength.
        float time = 5 * m_score / 10000f;
        if (scorebar != null)
        {
            scorebar.SetActive(true);
            
            scorebar.SetWidth(0);

            if (m_rankIndex == 1)
            {
                m_monitorPlayerResult.PlayIdleAnim();
                // With no stars, SetStar never lights one and so never schedules the ending sound,
                // so it is scheduled here.
                if (m_starCount == 0)
                {
                    Invoke("PlayEndingSfx", 1.25f);
                }
            }
            AnimationManager.AddAnimation<JDAnimationSizeTo>(scorebar, time).SetData(new Vector2((float)m_score/GameRule.GetMaxScore()*scorebarMaxLength, scorebar.GetHeight()));
            StartCoroutine(ScoreNumberAnimation(scoreText, m_score, time));
        }
    }

    private void PlayEndingSfx()
    {
        SoundManager.GetInstance().StopBGM(AudioPathHelper.GetInstance().GetJDCMCmUiRecapGauge());
        SoundManager.GetInstance().StopBGM(AudioPathHelper.GetInstance().GetJDCMWebMusRivalRecapGaugeOs());
        SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMWebMusRivalRecapEndingOs(), false, false);
    }

    /// <summary>
    /// Each frame shows toValue × elapsed / duration and calls SetStar whenever that value reaches
    /// a new star. After the loop it writes the exact total and lights any star that the last
    /// frames skipped.
    /// </summary>
    IEnumerator ScoreNumberAnimation(Text text, int toValue, float duration = 3.0f)
	{
		float startTime = Time.time;
		float curTime = startTime;
        int currentStar = 0;
		text.text = "0";
		while (curTime - startTime < duration)
		{
			int value = (int)(toValue * (curTime - startTime) / duration);
            int newStar = GameRule.GetStarByScore(value);
            if (newStar > currentStar)
            {
                SetStar(value, true);
                currentStar = newStar;
            }
			text.text = value.ToString();
			curTime = Time.time;
			yield return 0;
		}
		text.text = toValue.ToString();
        if (m_starCount > currentStar)
        {
            SetStar(toValue, true);
            currentStar = m_starCount;
        }
	}
	
	/// <summary>
	/// Returns true only when the row played an entrance the parent should wait for: rank 1 and
	/// ranks up to 8 in long lists, and every row in groups of two or more. Rows without an
	/// animator, long-list rows below rank 8 and a solo row return false.
	/// </summary>
	public bool FlyIn()
	{
		if( resultAnimator == null )
		{
			return false;
		}

		if (m_playerCounts > GameRule.MAX_VISIBLE_AVATAR)
		{
			if( m_rankIndex == 1 )
			{
				gameObject.SetActive(true);
                SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMWebUiRecapBannerOs());
                resultAnimator.SetTrigger("firstcomming");

				return true;
			}
            else if (m_rankIndex <= m_flyinPlayerCount)
			{
				gameObject.SetActive(true);
                SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMWebUiRecapBannerOs());
                resultAnimator.SetTrigger("comming");

				return true;
			}
			else
			{
				resultAnimator.SetTrigger("commingidle");
				return false;
			}
		}
		else if (m_playerCounts > 1)
		{
			if( m_rankIndex == 1 )
			{
				resultAnimator.SetTrigger("firstplayer");
			}
			else
			{
				resultAnimator.SetTrigger("secondplayer");
			}

			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Only ranks 1 to 3 have rank effects; other ranks trigger nothing.
	/// </summary>
	public void PlayRankAnim()
	{
		switch (m_rankIndex)
		{
		case 1:
			resultAnimator.SetTrigger("first");
			break;
		case 2:
			resultAnimator.SetTrigger("second");
			break;
		case 3:
			resultAnimator.SetTrigger("third");
			break;
		}
	}

	/// <summary>
	/// Freezes the animator unless ContinueAnim already ran; the rank-1 row also starts the
	/// parent's fly-to sequence, which resumes every row.
	/// </summary>
	public void PauseAnim()
	{
		if( resultAnimator != null && !pauseFlag)
		{
			resultAnimator.speed = 0;
		}

		if (m_rankIndex == 1)
		{
			StartCoroutine(m_monitorPlayerResult.PlayFlyToAnimation());
		}
	}

	public void PlayCrownAnim()
	{
		if( m_rankIndex == 1 && resultAnimator != null)
		{
			resultAnimator.SetTrigger ("crown");
            PlayGlowAnim();
            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMcmUiRecapCrown(), false, false);
		}
	}

	public void ContinueAnim()
	{
		if( resultAnimator != null )
		{
			pauseFlag = true;
			resultAnimator.speed = 1;
		}
	}

	public void PlayGlowAnim()
	{
		m_monitorPlayerResult.PlayGlowAnim();
	}

	/// <summary>
	/// An index at or beyond the star count flashes all stars instead of one.
	/// </summary>
	public void PlayStarShiningAnim(int index)
	{
		if(index >= starList.Length)
		{
			for (int i = 0; i < starList.Length; i++)
			{
				PlayStarShiningAnimInternal(i);
			}
			return;
		}
		PlayStarShiningAnimInternal(index);
	}

	private void PlayStarShiningAnimInternal(int index)
	{
		Animator star = starList[index].GetComponent<Animator>();
		if (star != null)
		{
			star.SetTrigger("starflash");
		}
	}
}
