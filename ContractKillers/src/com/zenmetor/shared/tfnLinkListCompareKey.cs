namespace com.zenmetor.shared
{
    /// <summary>
    /// True if the node matches the key (CLinkList.Find).
    /// </summary>
    public delegate bool tfnLinkListCompareKey(CLinkListNode node, object key);
}
