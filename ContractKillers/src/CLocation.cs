/// <summary>
/// Describes a game location read from a dictionary node. Parse reads the name attribute, then
/// requires the info, model, ambient and graphics child sections in that order, each handled by its
/// own method. Info gives the description and whether civilians can spawn; model gives the m3g
/// resource string id; ambient gives a sound resource id looked up through the resource manager;
/// graphics gives the camera images keyset id. The getters only return these parsed values.
/// </summary>
public class CLocation : ICDisposable
{
	private string m_name;
	private string m_desc;
	private string m_m3gResourceStringID = null;
	private string m_ambienceResourceID = null;
	private string m_cameraImagesKeysetID = null;
	private bool m_bCanSpawnCivilians;
	
	public CLocation(XDictionary pNode)
	{
		// This is only a default; ParseInfo replaces it whenever an info section is present.
		m_bCanSpawnCivilians = true;
		Parse(pNode);
	}
	
	public XString GetName()
	{
		return m_name;
	}
	
	public XString GetStringID()
	{
		return m_m3gResourceStringID;
	}
	
	public string GetAmbientId()
	{
		return m_ambienceResourceID;
	}
	
	public XString GetCameraImagesKeysetId()
	{
		return m_cameraImagesKeysetID;
	}
	
	public bool CanSpawnCivilians()
	{
		return m_bCanSpawnCivilians;
	}
	
	public virtual void Dispose()
	{
	}
	
	private void Parse(XDictionary pNode)
	{
		m_name = (string)CXmlHelper.GetAttributeValue(pNode, "name");
		
		XDictionary pInfoNode = pNode.Dict("info");
		// Each section method also CHECKs for null and returns early, leaving its fields at their
		// defaults.
		GlobalFunctions.ASSERT(pInfoNode != null, "Xml-file doesn't contain 'info' section");
		ParseInfo(pInfoNode);
		
		XDictionary pModelNode = pNode.Dict("model");
		GlobalFunctions.ASSERT(pModelNode != null, "Xml-file doesn't contain 'model' section");
		ParseModel(pModelNode);
		
		XDictionary pAmbientNode = pNode.Dict("ambient");
		GlobalFunctions.ASSERT(pAmbientNode != null, "Xml-file doesn't contain 'ambient' section");
		ParseAmbient(pAmbientNode);
		
		XDictionary pGraphicsNode = pNode.Dict("graphics");
		GlobalFunctions.ASSERT(pGraphicsNode != null, "Xml-file doesn't contain 'graphics' section");
		ParseGraphics(pGraphicsNode);
	}
	
	private void ParseInfo(XDictionary pNode)
	{
		if (!GlobalFunctions.CHECK(pNode != null, "Invalid node pointer")) return;
		// desc holds a resource id; the localized text is what gets stored.
		m_desc = Window.ResString((string)CXmlHelper.GetAttributeValue(pNode, "desc"));
		int nSpawnCivilians = CXmlHelper.GetAttributeValue(pNode, "spawn_civilians").ToInt();
		// Only the exact value 1 enables civilian spawning; any other value disables it.
		if (1 == nSpawnCivilians)
			m_bCanSpawnCivilians = true;
		else
			m_bCanSpawnCivilians = false;
	}
	
	private void ParseModel(XDictionary pNode)
	{
		if (!GlobalFunctions.CHECK(pNode != null, "Invalid node pointer")) return;
		m_m3gResourceStringID = (string)CXmlHelper.GetAttributeValue(pNode, "m3g");
	}
	
	private void ParseAmbient(XDictionary pNode)
	{
		if (!GlobalFunctions.CHECK(pNode != null, "Invalid node pointer")) return;
		XString ambientResPath = CXmlHelper.GetAttributeValue(pNode, "wav");
		// The wav attribute is a resource path; getResourceID converts it to the id that
		// GetAmbientId returns.
		m_ambienceResourceID = App.RM().getResourceID((string)ambientResPath);
		GlobalFunctions.ASSERT(m_ambienceResourceID != null, "Can't find ambient resource of location");
	}
	
	private void ParseGraphics(XDictionary pNode)
	{
		if (!GlobalFunctions.CHECK(pNode != null, "Invalid node pointer")) return;
		m_cameraImagesKeysetID = (string)CXmlHelper.GetAttributeValue(pNode, "camera_images_keyset");
		GlobalFunctions.ASSERT(m_cameraImagesKeysetID != null, "Can't find camera images resource of location");
	}
	
}
