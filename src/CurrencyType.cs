// CurrencyType: the currencies. The int is the "Currency" value of prices in the settings
// (CostData casts it), so the values are fixed; NULL (0) is the default of a price with no
// currency. EXT_RMB is real money, paid outside the game. The server names are the enum names
// ("Coin", "Diamond"; see EnumNameInProtocolHelper).
public enum CurrencyType
{
    NULL = 0,
    Coin = 1,
    Diamond = 2,
    EXT_RMB = 3,
}
