/// <summary>
/// Offer action that completes at once. When it is idle (state 1 and not busy), execute sets offer
/// type 2 on its selected data set and reports completion to the offer manager with kind 2, status
/// 0 and count 0. Otherwise execute returns 3.
/// </summary>
public class FeaturedGameDelegate : COfferDelegate
{
    public bool m_busy;
    public CFeaturedInstallOffer m_selectedOffer;

    public FeaturedGameDelegate()
    {
        m_state = 1;
        m_selectedOffer = null;
        m_offerDataSetSelected = new COfferDataSetSelected();
        m_busy = false;
    }

    public void Dispose()
    {
    }
    
    public override int execute()
    {
        if (isBusy())
        {
            return 3;
        }
        
        m_state = 1;
        m_offerDataSetSelected.offerType = 2;
        COfferManager.GetInstance().finishedExecuting(2, 0, 0);

        return 0;
    }

    public bool isBusy()
    {
        if (m_state == 1 && !m_busy)
        {
            return false;
        }
        return true;
    }
}
