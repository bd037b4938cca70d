/// <summary>
/// Offer types invite (1) and featured install (2); zero names none.
/// </summary>
public enum eGofferOfferType : int
{
	GOFFER_OFFERTYPE_INVITE = 1,
	GOFFER_OFFERTYPE_FEATUREDINSTALL = 2
}
