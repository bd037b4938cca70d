/// <summary>
/// Base for offer actions; execute runs one and returns a status code.
/// </summary>
public abstract class COfferDelegate
{
    public COfferDataSetSelected m_offerDataSetSelected;
    public int m_state;
    
    public abstract int execute();
}
