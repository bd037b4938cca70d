/// <summary>
/// Numbers attribute collection kinds; ACT_SKU_BONUS and BASE_ACT share 900, and game kinds start
/// at 1000.
/// </summary>
public enum AttributeCollectionTypes
{
	ACT_LOCK_SHARED_DATA_GAME = 800,
	ACT_LOCK_SHARED_DATA_USER,
	ACT_SKU_BONUS = 900,
	ACT_LAST_FRIEND_MESSAGE,
	ACT_BONUS_ITEM,
	BASE_ACT = 900,
	MAX_ACT = 999,
	ACT_GAME_COLLECTION_TYPES_BEGIN = 1000
}
