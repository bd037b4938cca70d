/// <summary>
/// Item type ids as the shop item info window takes them (the values of CItem.EItemTypes).
/// </summary>
public enum DRADARIA_Item
{
    ITEM_WEAPON = 0     // CItem.EItemTypes.TYPE_WEAPON
}
