/*
 * Data holder for a gift: an item id, a hidden flag and an item manager.
 */
using System.Xml.Serialization;
using com.zenmetor.shared;

public class SGift
{
    public int itemId;
    public bool isHidden;
    public CItemManager manager;
};
