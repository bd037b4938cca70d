/// <summary>
/// Where an SKU bonus is recorded: nowhere (0), locally, or both.
/// </summary>
public enum eSKUBonusRecordedStatus : int
{
    SKURECORDED_NONE = 0,
    SKURECORDED_LOCAL_ONLY,
    SKURECORDED_LOCAL_AND_SERVER
};
