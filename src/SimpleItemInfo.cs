/// <summary>
/// Describes an item as a type with an amount, plus a currency type when the item is a currency,
/// and resolves its icon path from the shared asset link object.
/// </summary>
public class SimpleItemInfo : DataObject
{
    public ItemType itemType;
    public CurrencyType currencyType;
    public int amount;

    public SimpleItemInfo()
    {

    }

    /// <summary>
    /// currencyType keeps its enum default here.
    /// </summary>
    public SimpleItemInfo(ItemType type, int amount)
    {
        this.itemType = type;
        this.amount = amount;
    }

    /// <summary>
    /// Forces itemType to Currency so that GetIconPath looks at currencyType.
    /// </summary>
    public SimpleItemInfo(CurrencyType type, int amount)
    {
        this.itemType = ItemType.Currency;
        this.currencyType = type;
        this.amount = amount;
    }

    /// <summary>
    /// Returns the relative asset path for coin, diamond or energy items; any other item or
    /// currency type yields an empty string.
    /// </summary>
    public string GetIconPath()
    {
        string result = string.Empty;
        switch (itemType)
        {
            case ItemType.Currency:
                switch (currencyType)
                {
                    case CurrencyType.Coin:
                        result = AssetBundleLinkObject.GetInstance().CoinAsset.relativePath;
                        break;
                    case CurrencyType.Diamond:
                        result = AssetBundleLinkObject.GetInstance().DiamandAsset.relativePath;
                        break;
                    default:
                        break;
                }
            
                break;
            
            case ItemType.Energy:
                result = AssetBundleLinkObject.GetInstance().EnergyAsset.relativePath;
                break;
                
            default:
                break;
        }
        
        return result;
    }
}
