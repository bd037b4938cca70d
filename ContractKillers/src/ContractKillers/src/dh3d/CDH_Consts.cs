/*
 * Holds one private yard-to-meter coefficient; the class has no other members besides a
 * constructor.
 */
namespace ContractKillers.src.dh3d
{
	internal class CDH_Consts
	{
		private const float YARD_TO_METERS_COEF = 0.9f;

		public CDH_Consts()
		{
		}
	}
}
