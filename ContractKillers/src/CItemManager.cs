/*
 * Base for item collections that expose items by a zero-based internal position, where
 * getItemByInternalId returns null past the last item. Name and id lookups scan from position 0 to
 * the first null. firstItem and nextItem share one cursor field, so firstItem must start each walk
 * and two walks cannot overlap.
 */
using com.zenmetor.shared;

public abstract class CItemManager
{
	private int m_currItemId;

	public abstract int getItemsCount();

	protected abstract CItem getItemByInternalId(int id);

	public virtual int getAmount(int i)
	{
		return 0;
	}

	public virtual CItem getItemByName(XString name)
	{
		int id = 0;
		for (CItem item = getItemByInternalId(id); item != null; item = getItemByInternalId(++id))
		{
			if (item.getName() == name)
			{
				// checkOverride runs on every item handed out, both by these lookups and by the
				// cursor.
				item.checkOverride();
				return item;
			}
		}

		return null;
	}

	public virtual CItem getItemById(int id)
	{
		int internalId = 0;
		for (CItem item = getItemByInternalId(internalId); item != null; item = getItemByInternalId(++internalId))
		{
			if (item.getId() == id)
			{
				item.checkOverride();
				return item;
			}
		}

		return null;
	}

	public virtual CItem firstItem()
	{
		m_currItemId = 0;
		CItem item = getItemByInternalId(m_currItemId);
		if (item != null)
		{
			item.checkOverride();
			return item;
		}
		return null;
	}

	public virtual CItem nextItem()
	{
		m_currItemId++;
		CItem item = getItemByInternalId(m_currItemId);
		if (item != null)
		{
			item.checkOverride();
		}
		return item;
	}

	//=========================================================================
	// Resources

	public virtual void loadResources()
	{
	}

	public virtual void freeResources()
	{
	}
}
