/*
 * Loads every squad from the squads config at construction, keys each CSquadType by its parsed
 * name, and returns squads by name. Each squad computes its own totals while it is built, so the
 * person type manager must already resolve its minion names before this manager is created.
 */
using com.zenmetor.shared;

public class CSquadTypeManager
{
    internal static string SQUADS_FILENAME = "res/common/configs/squads.xml";

    private HashTable<string, CSquadType> m_squadType = new HashTable<string, CSquadType>();
      
   public CSquadTypeManager()
    {
        XDictionary squadListNode = DataLoader.Instance.LoadDictFromTextFile(SQUADS_FILENAME, "squadlist");
        GlobalFunctions.ASSERT(squadListNode != null, "Can't load Squad's data file");
        int cntSquad = squadListNode.ItemCount("squad");

        for (int cntItem = 0; cntItem < cntSquad; cntItem++)
        {
            XDictionary pNode = squadListNode.GetListItem("squad", cntItem);
            GlobalFunctions.ASSERT(pNode != null, "No one person node was found in xml-file");

            CSquadType pType = new CSquadType(pNode);
            m_squadType.Set(pType.GetName(), pType);
        }
    }

    public virtual void Dispose()
   {
       m_squadType.DeleteContents();
   }

   /// <summary>
   /// Returns null when no squad has that name.
   /// </summary>
   public CSquadType GetType(XString name)
   {
       CSquadType retVal = null;
       retVal = m_squadType.Get(name);
       if (retVal == null)
       {
           retVal = null;
       }
       return retVal;
   }
};
