/*
 * Shows one avatar in a selectable grid cell: its icon, lock and in-use marks, and background
 * sprites chosen by quality. setData stores the avatar and refreshes; innerSetQuality picks the
 * backgrounds, sets the icon material's _EffectAmount and turns on the max-rank effects at the top
 * rank. A SelectionStatus on the same object calls back to enlarge the icon container while
 * selected.
 */
using JalveVia;
using UnityEngine;
using UnityEngine.UI;

namespace JalveVia
{
public class AvatarBox : MonoBehaviourUICheckable
{
	
	public Image HeadIcon;
	public RectTransform HeadIconContainer;

	public Image LockIcon;
	public Image InUseTag;

	public Image NormalBG;
	public Image SelectBG;
    [SerializeField]
    protected Sprite[] NormalBgs;
    [SerializeField]
    protected Sprite[] SelectBgs;
    [SerializeField]
    protected Graphic[] maxRankSfxs;

    public PlayerAvatar m_avatarData = null;

	void registerStatusChanged()
	{
		var selection = GetComponent<SelectionStatus>();
		if (selection)
		{
			selection.customSatusUpdate = customSelectionSatusUpdate;
		}
	}

    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
        return uiCheck.contains(MonoBehaviourUICheckable.checkUI(HeadIconContainer).contains(HeadIcon, "HeadIcon"), "headIconContainer")
            .contains(InUseTag, "InUseTag")
            .contains(MonoBehaviourUICheckable.checkUI(NormalBG).hasComponent<Image>(string.Empty), "NormalGroup")
            .contains(MonoBehaviourUICheckable.checkUI(SelectBG).hasComponent<Image>(string.Empty), "SelectGroup")
            .and(NormalBgs != null && NormalBgs.Length >=7, "NormalBg should have 6 quality, element 0 for Locked")
            .and(SelectBgs != null && SelectBgs.Length >=7, "SelectBg should have 6 quality, element 0 for Locked");
    }

	void Awake()
	{
		// Each box gets its own copy of the icon material, so setting _EffectAmount on one box
		// does not change other images that share the original.
		HeadIcon.material = Instantiate(HeadIcon.material);
		registerStatusChanged();
	}

	public void setData(PlayerAvatar avatar)
	{
		if (m_avatarData != avatar)
		{
			m_avatarData = avatar;
		}

		// Refreshes even when the same avatar is passed again, so changed ownership or quality
		// shows up; a null avatar leaves the display as it was.
		onDataChanged();
	}

	public void onDataChanged()
	{
		if (m_avatarData != null)
		{
			BasicFunc.LoadImage(HeadIcon, m_avatarData.AvatarIcon);

			if (LockIcon != null)
			{
				PlayerAvatar temp=m_avatarData;
                LockIcon.gameObject.SetActive(temp.IsNotOwned);
			}

			if (InUseTag != null)
			{
                InUseTag.gameObject.SetActive(m_avatarData.IsInUse);
			}

            // Unowned avatars use rank 0 whatever their quality, which picks the locked
            // backgrounds and sets _EffectAmount to 1.
            if (m_avatarData.IsNotOwned)
            {
                innerSetQuality(0);
            }
            else
            {
                innerSetQuality(((int)m_avatarData.Quality));
            }
		}
	}

    void innerSetQuality(int rank)
    {
        // Ranks outside 0..6 leave the box unchanged; rank 6 is the only one that enables the
        // max-rank effects.
        if (rank < 0 || rank > 6)
            return;

        NormalBG.sprite = NormalBgs[rank];
        SelectBG.sprite = SelectBgs[rank];

        if (rank > 0)
        {
            HeadIcon.materialForRendering.SetFloat("_EffectAmount", 0f);
        }
        else
        {
            HeadIcon.materialForRendering.SetFloat("_EffectAmount", 1f);
        }

        if (rank == 6)
        {
            foreach (var item in maxRankSfxs)
            {
                item.enabled = true;
            }
        }
        else
        {
            foreach (var item in maxRankSfxs)
            {
                item.enabled = false;
            }
        }

    }

    protected void customSelectionSatusUpdate(SelectionStatus selection)
    {
        if (selection.isSelected)
        {
            HeadIconContainer.GetComponent<RectTransform>().localScale = new Vector3(1.2f,1.2f,1f);
        }
        else
        {
            HeadIconContainer.GetComponent<RectTransform>().localScale = new Vector3(1f,1f,1f);
        }
    }
 }
}
