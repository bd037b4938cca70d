using com.zenmetor.shared;
using SwerveClient;

/// <summary>
/// An empty class with no members and only a default constructor.
/// </summary>
class PurchaseHandlerDelegate
{
	public PurchaseHandlerDelegate()
	{
	}
}
