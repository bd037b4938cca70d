/*
 * Loads tips from an XML config once at construction, building one CTip per "tip" entry, and hands
 * out a random tip on request.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using com.zenmetor.shared;
using DorreVan;

public class CTipManager
{
	// --------- VARIABLES

	List<CTip>      m_tip;
	internal static string TIP_FILENAME = "res/common/configs/tips.xml";


	// --------- CONSTRUCTORS

	public CTipManager() 
	{
        m_tip = new List<CTip>();
        // The root element must be "tiplist"; each list item named "tip" becomes one CTip, in file
        // order.
        XDictionary rootDict = DataLoader.Instance.LoadDictFromTextFile( TIP_FILENAME, "tiplist" );
        GlobalFunctions.ASSERT(rootDict != null, "Can't load VisualCharacterType's data file");
        int numTips = rootDict.ItemCount( "tip");
        for (int ii = 0; ii < numTips; ++ii)
        {
            XDictionary pTipElem = rootDict.GetListItem("tip", ii);
            GlobalFunctions.ASSERT(pTipElem != null, "No one tip node was found in xml-file");

        	CTip        tip = new CTip(pTipElem);
	        m_tip.Add(tip);
        }
    }

	// --------- METHODS

	public virtual void Dispose()
	{
		// GetRandomTip must not be called after this, since it reads m_tip.Count.
		m_tip = null;
	}

	public CTip GetRandomTip()
	{
        int count = m_tip.Count;

		// With no tips loaded, this returns null instead of indexing the list.
		if (! GlobalFunctions.CHECK(count > 0, "Manager dosn't have any tips"))
			return null;

		int num = CRandGen.GetInstance().GetRandRange(0, count - 1);

		// Clamping keeps the index within 0 to count - 1 even if the generator returns a value
		// outside that range.
		if ( ! GlobalFunctions.CHECK( (num >= 0 && num < count ), "Random works wrong" ) )
			num = MathLib.Clamp(num, 0, count - 1);

		return m_tip[num];
	}

}
