/*
 * Gives screens a hook, PopulateSofkeys, whose result Init adds to the parent window; the base
 * version returns null, so nothing is added.
 */
using com.zenmetor.shared;

namespace ContractKillers
{
	public class CDH_SoftkeysScreen : Window
	{
		public CDH_SoftkeysScreen()
			: base(false)
		{
		}

		public virtual SoftkeysContainer PopulateSofkeys()
	    {
	        return null;
	    }

        public override void Init()
        {
            // When the hook returns a container, this window needs a parent, since the container
            // is added to Parent().
            SoftkeysContainer softkeysContainer = PopulateSofkeys();

            if (softkeysContainer != null)
            {
                Parent().AddToFront(softkeysContainer);
            }
        }
	}
}
