/// <summary>
/// Store assets and the player's local asset indexes they go to: asset 2000 (gold, CIAPCurrency's
/// cash gain) is consumed into money (DRADARIA_Player.ASSET_ID_MONEY_BASIC); asset 1000 (credits)
/// sets the credits (DRADARIA_Player.ASSET_ID_MONEY_ADVANCED).
/// </summary>
public enum CDLCMoneyTypes : uint
{
    LOCAL_INDEX_GOLD = 0,
    LOCAL_INDEX_MONEY = 1,
    ASSET_ID_MONEY = 1000,
    ASSET_ID_GOLD = 2000
}
