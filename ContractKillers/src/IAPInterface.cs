/*
 * An empty class: it holds no state, and its constructor does nothing.
 */
using com.zenmetor.shared;
class IAPInterface
{
    public IAPInterface()
    {

    }
	
}
