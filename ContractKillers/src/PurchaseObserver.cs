    
    /// <summary>
    /// An internal class with only an empty constructor; it holds no state.
    /// </summary>
    internal class PurchaseObserver
    {
    	public PurchaseObserver()
        {
            
        }
    }
