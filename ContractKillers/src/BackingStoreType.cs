/// <summary>
/// Lists backing store kinds; NUM_BST equals 3, the count of entries before it.
/// </summary>
public enum BackingStoreType
{
	BST_UNSPECIFIED,
	BST_ATTRIBUTE,
	BST_FILE,
	NUM_BST,
	BST_UNKNOWN
}
