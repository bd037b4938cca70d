/// <summary>
/// Summary description for CProfileDataDescriptor
/// </summary>
public class CProfileDataDescriptor
{
	/// <summary>
	/// Empty constructor. The class declares nothing else.
	/// </summary>
	public CProfileDataDescriptor()
	{		
	}
}
