using com.zenmetor.shared;

public class CNGSFriendDataOperation
{
	public eOperation operation;
	public CVector<CStrWChar> friendIds;
	
	// **********************
	// ***** public *****
	// **********************
	
	//
	//
	//
	public CStrWChar getOperationName()
	{	
		// Returns an empty string for any operation outside the range checked below.
		CStrWChar result = new CStrWChar("");

		// should be <= OPERATION_UNFRIEND, but it only covers the ones currently in use.
		if(operation > NG_DATATYPES.OPERATION_NONE && operation < NG_DATATYPES.OPERATION_COUNT)
		{ 
			result = new CStrWChar(CNGSConst.OperationTypeStrings[(int)operation]);
		}
		return result;
	
	} // getOperationName()

	//
	//
	//
	public void debugPrint()
	{
		// The loop body is empty, so this prints nothing.
		for(int i = 0; i < friendIds.Size(); ++i)
		{
		}
		
	} // debugPrint()
	
} // CNGSFriendDataOperation
