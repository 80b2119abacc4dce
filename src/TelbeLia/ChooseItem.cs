/*
 * Panel for choosing items before a song, with a back button. On wake it wires a button to open
 * the rank subpage and refreshes the player's own rank. On destruction it cancels pending
 * song-data and video downloads. Back and AskBack both play a pop sound and return to the song map
 * page.
 */
#region

using JalveVia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

namespace TelbeLia
{
public class ChooseItem : MonoBehaviourPanel
{
    [SerializeField] private GameObject m_rankPage;
    [SerializeField] private Button m_rankButton;
    [SerializeField] private RankList m_rankList;

    /// <summary>
    /// Set in the constructor, which runs before Awake and so before the base setup.
    /// </summary>
    public ChooseItem()
    {
        needBackButton = true;
    }

    protected override void Awake()
    {
        base.Awake();

        BasicFunc.AddButtonClickEvent(m_rankButton, delegate
        {
            m_rankPage.SetActive(true);
        });

        m_rankList.RefreshMyRank();
    }

    void OnDestroy()
    {
        base.OnDestroy();
        TouchSongData.GetInstance().CancelDownloadDelegate();
        VideoDownloadHelper.GetInstance().CancelAllDownloads();
    }

    public void GoBackToSelectSong()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs());
        PageController.GetInstance().backToPage(PageEnum.TOUCH_SELECT_MAP);
    }

    protected override void Back()
    {
        GoBackToSelectSong();
    }

    public override void AskBack()
    {
        GoBackToSelectSong();
    }
} // class ChooseItem
} // namespace
