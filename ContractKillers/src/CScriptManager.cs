/*
 * Loads script type definitions from the scripts XML config once, in the constructor, and keeps
 * them in a table keyed by the name each type reports. Callers look types up by that name or by
 * position in the table, and Dispose clears its contents.
 */
using System;
using System.Linq;
using DorreVan;
using com.zenmetor.shared;

public class CScriptManager
{
	// Public members

	public CScriptManager()
    {
	    XDictionary data = DataLoader.Instance.LoadDictFromTextFile ( SCRIPT_FILENAME, "scriptslist" );
        GlobalFunctions.ASSERT ( data != null, "Can't load Script's data file" );
        int script_cnt = data.ItemCount ( "script" );
        for ( int i = 0; i < script_cnt; i++ )
	    {
            XDictionary i_t_node = data.GetListItem ( "script", i );
            GlobalFunctions.ASSERT ( i_t_node != null, "No one person node was found in xml-file" );
            CScriptType stype = new CScriptType ( i_t_node );
            m_scriptType.Set ( stype.GetName(), stype );
        }
    }
    public virtual void Dispose ()
    {
        m_scriptType.DeleteContents ();
    }
	public int GetCount ()
    {
	    return m_scriptType.Count ();
    }
	public CScriptType GetType (XString  name )
    {
	    return m_scriptType.GetValue ( name );
    }
	public CScriptType GetTypeByID ( int id )
    {
		// An id is a position in the name-keyed table, not a value read from the file;
		// out-of-range ids fail the check and yield null.
		if ( !GlobalFunctions.CHECK ( ( id >= 0 ) && ( id < m_scriptType.Count () ), "Wrong script id" ) ) {
			return null;
		}
		return m_scriptType.GetValueAt ( id );
	}
	// Variables
	static internal string SCRIPT_FILENAME = "res/common/configs/scripts.xml";
	private HashTable<string, CScriptType> m_scriptType = new HashTable<string, CScriptType> ();
}
