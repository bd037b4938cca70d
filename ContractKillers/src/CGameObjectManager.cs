/// <summary>
/// Maps object names from XML configs to a config node and a creator. CreateObjectByName looks both
/// up by name and hands the node to the creator. The constructor parses explosive_objects.xml with
/// an explosive-object creator as a prototype, cloned once for each object.
/// </summary>
public class CGameObjectManager
{
    // Creation and destruction

    public CGameObjectManager()
    {
        ParseConfig("res/common/configs/explosive_objects.xml", "objectlist", new CExplosiveObjectCreator());
    }

    public void Dispose()
    {
        // Both tables own their contents, so Dispose deletes the stored configs and creators.
        m_objectConfigs.DeleteContents();
        m_objectCreators.DeleteContents();
    }

    // Game object creation

    public IGameObject CreateObjectByName(XString name)
    {
        // Both tables use the same key, which is the object's "name" attribute, so one lookup of
        // each finds the matching pair.
        XDictionary config = m_objectConfigs.GetValue((string)name);
        GlobalFunctions.ASSERT(config != null, "Can't find config node!");       

        IGameObjectCreator creator = m_objectCreators.GetValue((string)name);
        GlobalFunctions.ASSERT(creator != null, "Can't find game object creator!");

        return creator.Create(config);
    }

    // Private methods

    void ParseConfig(string configPath, string rootNode, IGameObjectCreator creator)
    {
        // Load config
        XDictionary ObjectConfig = DataLoader.Instance.LoadDictFromTextFile(configPath, rootNode);
        XDictionary RootNode = ObjectConfig;
        
        GlobalFunctions.ASSERT(RootNode != null, "No one objects node was found in xml-file");

        int count = RootNode.ItemCount("object");

        for (int i = 0; i < count; ++i)
        {
            XDictionary currentNode = RootNode.GetListItem("object", i);
            string name = (string)CXmlHelper.GetAttributeValue(currentNode, "name");
            m_objectConfigs.Add(name, currentNode);
            // Each name gets its own clone rather than sharing the prototype passed in.
            m_objectCreators.Add(name, creator.Clone());
        }

        creator = null;
    }

    // Configs

    HashTable<string, XDictionary>        m_objectConfigs = new HashTable<string, XDictionary>();
    HashTable<string, IGameObjectCreator> m_objectCreators = new HashTable<string, IGameObjectCreator>();
}
