/*
 * Defines a class whose only member is an empty parameterless constructor.
 */
using com.zenmetor.shared;

class PurchaseHandlerDelegate
{
	public PurchaseHandlerDelegate()
	{
	}
}
