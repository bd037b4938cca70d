using com.zenmetor.shared;


/// <summary>
/// CNGSDirectFileDownload
/// 
/// This class is a placeholder.
/// </summary>
public class CNGSDirectFileDownload
{
    // Methods
    //


	//*
	// * Constructor
	// *
	public CNGSDirectFileDownload()
	{
	}
	
}
