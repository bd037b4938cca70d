/*
 * Keeps a single shared CAuxRenderText, created on the first call to GetInstance, together with a
 * size counter that Clear sets back to zero.
 */
using com.zenmetor.shared;

public class CAuxRenderText
{
    public static uint ClassId_CAuxRenderText = 2287013815u;

	private static CAuxRenderText m_instance;
	
	private int m_size;
        
	public static CAuxRenderText GetInstance()
	{
		if (m_instance == null)
			m_instance = new CAuxRenderText();
		return m_instance;
	}

	//=======================================================================================

	private CAuxRenderText()
	{
		// Because the constructor stores itself here, m_instance is already set before GetInstance
		// assigns the result of new.
		m_instance = this;
	}

	//=======================================================================================

	public void AddTextInfo(string s)
	{
	}


	//=======================================================================================

	public void AddTextInfo(ref char pFormat, params object[] LegacyParamArray)
	{
	}

	//=======================================================================================

	public void AddTextInfoXY(float posX, float posY, string pFormat, params object[] LegacyParamArray)
	{
	} 

	public void Clear()
	{
		// Only the counter is reset; the shared instance stays alive.
		m_size = 0;
	}

	public void Render(CFont pFont)
	{
	}
}
