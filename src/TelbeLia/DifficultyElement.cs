/*
 * One difficulty button on the difficulty popup, identified by its GameObject name: easy, normal
 * or hard. On wake it shows the song's level for that difficulty and wires the button to load that
 * level and close the popup. SetStatisticsInfo is called by the popup once rating info arrives. It
 * switches the all-combo and all-perfect badges and shows the best-rating icon when there is one.
 */
#region

using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

namespace TelbeLia
{
public class DifficultyElement : MonoBehaviour
{
    [SerializeField] private Button m_enterButton;
    [SerializeField] private ChooseDifficulty m_chooseDifficulty;
    [SerializeField] private Text m_levelText;
    [SerializeField] private GameObject m_highRatingArea;
    [SerializeField] private Image m_highRating;
    [SerializeField] private GameObject m_allcomboNormal;
    [SerializeField] private GameObject m_allcomboHigh;
    [SerializeField] private GameObject m_allperfectNormal;
    [SerializeField] private GameObject m_allperfectHigh;
    [SerializeField] private HorizontalLayoutGroup m_horizontalLayout;

    void Awake()
    {
        BasicFunc.AddButtonClickEvent(m_enterButton, EnterGame);
        SetLevelInfo();
    }

    private void SetLevelInfo()
    {
        TouchSongInfo songInfo = TouchSongData.GetInstance().getSong(NavigationController.GetInstance().SongID);
        int level = 0;
        // The GameObject name selects the difficulty. A stored level of 0 falls back to 3, 6 or 9.
        // Any other name leaves the level at 0, so the label reads LV.0.
        switch (gameObject.name)
        {
            case "easy":
                level = songInfo.easyLevel;
                if (level == 0)
                    level = 3;
                break;
            case "normal":
                level = songInfo.normalLevel;
                if (level == 0)
                    level = 6;
                break;
            case "hard":
                level = songInfo.hardLevel;
                if (level == 0)
                    level = 9;
                break;
        }
        m_levelText.text = "LV." + level;
    }

    private void EnterGame()
    {
        // The object name is passed as the level key, so renaming the object changes which level
        // loads.
        NavigationController.GetInstance().loadlevel(this.gameObject.name);
        m_chooseDifficulty.ClosePage();
    }

    public void SetStatisticsInfo()
    {
        NavigationController nc = NavigationController.GetInstance();
        string songId = nc.SongID;
        // The navigation controller turns the same name into the level id used for history
        // lookups.
        int level = nc.GetSongLevelId(this.gameObject.name);
        string highRating = PlayingHistory.GetInstance().GetHighRating(songId, level);
        bool allCombo = PlayingHistory.GetInstance().GetAllCombo(songId, level);
        bool allPerfect = PlayingHistory.GetInstance().GetAllPerfect(songId, level);
        if (allCombo)
        {
            m_allcomboHigh.SetActive(true);
            m_allcomboNormal.SetActive(false);
        }
        else
        {
            m_allcomboHigh.SetActive(false);
            m_allcomboNormal.SetActive(true);
        }

        if (allPerfect)
        {
            m_allperfectNormal.SetActive(false);
            m_allperfectHigh.SetActive(true);
        }
        else
        {
            m_allperfectNormal.SetActive(true);
            m_allperfectHigh.SetActive(false);
        }

        // An empty rating or "f" hides the rating area and sets spacing to 15; a real rating shows
        // its icon and sets spacing to 23.
        if (string.IsNullOrEmpty(highRating) || string.Equals(highRating, "f"))
        {
            m_highRatingArea.SetActive(false);
            m_horizontalLayout.spacing = 15f;
        }
        else
        {
            BasicFunc.LoadImage(m_highRating, AssetBundleLinkObject.GetInstance().GetRatingIcon(highRating), true);
            m_highRatingArea.SetActive(true);
            m_horizontalLayout.spacing = 23f;
        }
    }
} // class DifficultyElement
} // namespace
