/*
 * Fills a name-keyed table of visual character types from one XML file. The static common info and
 * animation are loaded first, then each character. Dispose deletes the table's entries and
 * destroys the common animation.
 */
using com.zenmetor.shared;

/// <summary>
/// Loads the looks of the characters from visual_characters.xml: the info and animation shared by
/// all of them first, then each character, looked up by name.
/// </summary>
public class CVisualCharacterTypeManager
{
    internal static string VISUAL_CHARACTERS_FILENAME = "res/common/configs/visual_characters.xml";

    private HashTable<string, CVisualCharacterType> m_visualCharacterType = new HashTable<string, CVisualCharacterType>();

    public CVisualCharacterTypeManager()
    {
        XDictionary listNode = DataLoader.Instance.LoadDictFromTextFile(VISUAL_CHARACTERS_FILENAME, "visualCharacterList");
        GlobalFunctions.ASSERT(listNode != null, "Can't load visual character's data file");

        // The common info and animation are loaded before any character constructor runs below.
        CVisualCharacterType.LoadCommonInfo(listNode.Dict("common_info"));
        CVisualCharacterType.LoadCommonAnimation(listNode.Dict("common_animation"));

        int count = listNode.ItemCount("visualCharacter");
        for (int i = 0; i < count; i++)
        {
            XDictionary pNode = listNode.GetListItem("visualCharacter", i);
            GlobalFunctions.ASSERT(pNode != null, "No one visual character node was found in xml-file");

            CVisualCharacterType pType = new CVisualCharacterType(pNode);
            // The key is the name the type reads from its own node, and GetType later looks up
            // that same name.
            m_visualCharacterType.Set(pType.GetName(), pType);
        }
    }

    public virtual void Dispose()
    {
        m_visualCharacterType.DeleteContents();
        // The common animation is static, so destroying it here removes it for every
        // CVisualCharacterType.
        CVisualCharacterType.DestroyCommonAnimation();
    }

    public CVisualCharacterType GetType(ref XString name)
    {
        // The name is taken by ref but is only read.
        return m_visualCharacterType.GetValue(name);
    }
}
