/*
 * Holds asset-bundle link references and turns their relative paths into icon paths. Awake
 * publishes the instance through a static field that GetInstance returns, and the Get helpers use
 * each stored relativePath as a string.Format pattern with fixed arguments.
 */
using UnityEngine;

public class AssetBundleLinkObject : MonoBehaviour
{
    public AssetBundleLinkProperty CoinAsset;
    public AssetBundleLinkProperty DiamandAsset;
    public AssetBundleLinkProperty EnergyAsset;

    public AssetBundleLinkProperty AvatarHeadIcon;
    public AssetBundleLinkProperty AvatarHeadIconScreen;
    public AssetBundleLinkProperty AvatarSkillIcon;

    public AssetBundleLinkProperty questIcon;

    public AssetBundleLinkProperty BoosterIcon;

    public AssetBundleLinkProperty RedPointPrefab;

    public AssetBundleLinkProperty ChooseDifficultyRating;

    public AssetBundleLinkProperty MailIcon;

    public AssetBundleLinkProperty[] GlobalUsedAssets;

    private static AssetBundleLinkObject instance;

    private void Awake()
    {
        // Each Awake overwrites this, so the last instance to wake is the one GetInstance returns;
        // before any Awake it is null.
        instance = this;
        DontDestroyOnLoad(this);
    }

    public static AssetBundleLinkObject GetInstance()
    {
        return instance;
    }

    public string GetCurrencyIcon(CurrencyType type)
    {
        switch (type)
        {
            case CurrencyType.Coin:
                return CoinAsset.relativePath;
            case CurrencyType.Diamond:
                return DiamandAsset.relativePath;
        }
        // Energy, or any other currency type, gets null rather than a path.
        return null;
    }

    public string GetQuestIcon(int index)
    {
        return string.Format(questIcon.relativePath, "slice", "mode", "Icon", index);
    }

    public string GetBoosterIcon(string itemID)
    {
        // For "item_bomb", idx is 4 and the name is "bomb"; with no underscore idx is -1, so the
        // whole ID is used.
        int idx = itemID.LastIndexOf('_');
        string boosterName = itemID.Substring(idx + 1);
        return string.Format(BoosterIcon.relativePath, "booster", boosterName);
    }

    public string GetRatingIcon(string rating)
    {
        return string.Format(ChooseDifficultyRating.relativePath, "slice", "mode", rating);
    }

    public string GetMailIcon(int iconID)
    {
        return string.Format(MailIcon.relativePath, "slice", iconID);
    }
}
