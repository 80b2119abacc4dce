// ItemType: the kinds of items and rewards. The int is the "Type" of an item in the settings
// (ItemSetting casts it; its comment: 0 outside the game's own items, 1 the game's items,
// 2 costumes), so the values are fixed. Immediate items are used as they are bought, Booster
// items are the touch game's boosters; Currency and Energy name game rewards. 2 (costumes) is not
// named by the code.
public enum ItemType
{
    Immediate = 0,
    Booster = 1,
    Currency = 3,
    Energy = 4,
}
