/*
 * Popup listing the current song's difficulties. On wake it asks the playing history for that
 * song's latest rating info; when the request calls back, each DifficultyElement child found at
 * that moment fills in its statistics. Any click on the panel closes it.
 */
#region

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

namespace TelbeLia
{
public class ChooseDifficulty : MonoBehaviourPopupPanel, IPointerClickHandler
{
    protected override void Awake()
    {
        base.Awake();
        PlayingHistory.GetInstance().RequestLatestRatingInfo(NavigationController.GetInstance().SongID,
            delegate
            {
                DifficultyElement[] difficultyElements = GetComponentsInChildren<DifficultyElement>();
                foreach (var element in difficultyElements)
                {
                    element.SetStatisticsInfo();
                }
            });
    }

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        ClosePage();
    }

    #endregion

    public void ClosePage()
    {
        Close();
    }
}
}
