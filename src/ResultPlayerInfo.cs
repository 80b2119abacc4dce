/*
 * Fills one player's row on the result screen: score, stars, rank, a score bar, optional rewards,
 * and a name and avatar fetched through PlayersCache. Rows in games at or below
 * GameRule.MAX_VISIBLE_AVATAR get rank colors and a crown from GameResultColorPanel. Larger games
 * call the virtual SetBG, which subclasses can override. The name and avatar are filled later,
 * when the cache calls OnPlayerInfoGet.
 */
using UnityEngine;
using UnityEngine.UI;
using JalveVia;

public class ResultPlayerInfo : MonoBehaviourExtend {

    [SerializeField]
    private Text rankText;

    [SerializeField]
    private Image avatarImage;

    // 皇冠，ThemeColor样式中的一个插件
    [SerializeField]
    private GameObject crownImage;

    [SerializeField]
    private Image colorBGImage;

    [SerializeField]
    private Image colorBGLightImage;

    [SerializeField]
    private Image colorNameBarImage;

    [SerializeField]
    private Image colorNameBarLightImage;

    //筛子颜色
    [SerializeField]
    private Image colorLineImage;

    //筛子颜色
    [SerializeField]
    private Image bgLineImage;

    [SerializeField]
    private GameObject colorPanel;

    [SerializeField]
    private Text playerNameText;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private GameObject[] starList;

    [SerializeField]
    private Button addButton;

    [SerializeField]
    private GameObject coinObject;

    [SerializeField]
    private GameObject vpObject;

    [SerializeField]
    private Text coinText;

    [SerializeField]
    private Text vpText;

    [SerializeField]
    private GameObject scorebar;

    [SerializeField]
    private int scorebarMaxLength;

    /// <summary>
    /// Set in Awake only when colorPanel is assigned. SetLessThanForPlayerEffect reads it without a
    /// null check, so small-game prefabs need colorPanel set.
    /// </summary>
    private GameResultColorPanel colorInfo;

	// Use this for initialization
	void Awake () {
        if (colorPanel != null) {
            colorInfo = colorPanel.GetComponent<GameResultColorPanel>();
        }
	}

    public void SetPlayerInfo(PlayerGameResultData data, int playerCounts, bool needShowCoin)
    {
        scoreText.text = data.score.ToString();
        SetStar(data.score);

        if (rankText != null)
        {
            rankText.text = data.rank.ToString();
        }

        if ( playerCounts <= GameRule.MAX_VISIBLE_AVATAR ) // 4P模式下玩家0分的情况
        {
            int star = GameRule.GetStarByScore(data.score); // 玩家获得过星星
            // With zero stars the score text moves to x = 28 for a lone player or x = 105
            // otherwise. With any stars it keeps the prefab position.
            if (star == 0)
            {
                // 如果此时只有一个参与玩家,则调整为1P模式下玩家0分发挥正常的位置
                // 否则调整为正常位置
                if (playerCounts == 1)
                {
                    BasicFunc.SetX(scoreText.gameObject, 28f);
                }
                else
                {
                    BasicFunc.SetX(scoreText.gameObject, 105f);
                }
            }
            SetLessThanForPlayerEffect(data.rank, data.playerID);
        }
        else
        {
            // Large games hand background styling to SetBG, which does nothing in this base class.
            SetBG(data.rank, data.playerID);
        }

        // Bar width is scorebarMaxLength × score / max score. For example, a length of 300 and a
        // score that is half the max give 150.
        if (scorebar != null)
        {
            // scorePercent 为一次游戏的分数占整个游戏最高分的比例
            BasicFunc.SetWidth(scorebar, (float)scorebarMaxLength * data.score / GameRule.GetMaxScore());
        }

        // 判断是否显示Coin和金币的panel
        if(needShowCoin)
        {
            // Only non-null reward elements are shown and filled; with needShowCoin false they
            // stay as the prefab set them.
            if (vpObject != null)
            {
                vpObject.SetActive(true);
            }
            if (coinObject != null)
            {
                coinObject.SetActive(true);
            }

            if (vpText != null)
            {
                vpText.text = data.GetReward(ItemType.Energy).ToString();
            }

            if (coinText != null)
            {
                coinText.text = data.GetReward(CurrencyType.Coin).ToString();
            }
        }

        // Name and avatar are not set here but in the callback, which may run after this method
        // returns.
        Singleton<PlayersCache>.GetInstance().GetPlayerInfo(data.playerID, OnPlayerInfoGet);
    }


    private void OnPlayerInfoGet(PlayerInfoBase info)
    {
        BasicFunc.LoadImage(avatarImage, AvatarHelper.GetAvatarHeadIcon(info), false);
        playerNameText.text = info.playerName;
    }

    protected virtual void SetBG(int rank, string playerID)
    {

    }

    private void SetLessThanForPlayerEffect(int rank, string playerID)
    {
        int colorIndex = 0;
        // Rank 1 maps to index 0. Each color list is read only when the index is within its
        // length, so ranks past a list's end keep the prefab's colors for that element.
        colorIndex = rank - 1;
        if (rankText != null) {
            rankText.text = rank.ToString();
            if (colorIndex < colorInfo.colorBGList.Length) {
                rankText.color = colorInfo.colorBGList[colorIndex];
            }
        }

        int colorIndexForWin = rank - 1;

        if (colorIndex < colorInfo.colorBGList.Length) {
            colorBGImage.color = colorInfo.colorBGList[colorIndex];
        }

        if (colorIndex < colorInfo.colorBGLightList.Length) {
            colorBGLightImage.color = colorInfo.colorBGLightList[colorIndex];
        }

        if (colorIndex < colorInfo.colorNameBarList.Length) {
            colorNameBarImage.color = colorInfo.colorNameBarList[colorIndex];
        }

        colorNameBarLightImage.color = colorInfo.colorGray;

        // Rank 1 gets a white name bar and rank text, visible background images and the crown,
        // with the line background hidden. Every other rank gets the opposite.
        if (colorIndexForWin == 0) {
            colorNameBarImage.color = colorInfo.colorWhite;
            if (rankText != null) {
                rankText.color = colorInfo.colorWhite;
            }
        }

        colorLineImage.color = colorInfo.colorWhite;


        colorBGImage.gameObject.SetActive(colorIndexForWin == 0);
        colorBGLightImage.gameObject.SetActive(colorIndexForWin == 0);

        if (bgLineImage != null) {
            bgLineImage.gameObject.SetActive(!(colorIndexForWin == 0));
            if (colorIndex < colorInfo.colorNameBarList.Length) {
                bgLineImage.color = colorInfo.colorNameBarList[colorIndex];
            }
        }

        if (crownImage != null) {
            crownImage.gameObject.SetActive(colorIndexForWin == 0);
        }
        return;
    }

    private void SetStar(int score)
    {
        int starCount = GameRule.GetStarByScore(score);
        // Stars at or above the earned count are hidden; lower ones keep whatever state they
        // already have.
        for (int i = 0; i < starList.Length; ++i)
        {
            if (i >= starCount)
            {
                starList[i].gameObject.SetActive(false);
            }
        }
    }
}
