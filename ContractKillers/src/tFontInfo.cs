/// <summary>
/// Pairs a font's data resource id with its image resource id.
/// </summary>
public class tFontInfo
{
    public string m_resIdData;
    public string m_resIdImage;

    public tFontInfo(string resIdData, string resIdImage)
    {
        m_resIdData = resIdData;
        m_resIdImage = resIdImage;
    }
}
