/// <summary>
/// SKU bonus check progress: not started (0), running, finished (2).
/// </summary>
public enum eSKUBonusCheckStatus : int
{
	SKUCHECK_NOT_STARTED = 0,
	SKUCHECK_RUNNING,
	SKUCHECK_FINISHED
};
