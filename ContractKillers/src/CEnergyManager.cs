/*
 * Loads energy definitions from the energy config into an indexed list and serves them through the
 * CItemManager interface. The constructor builds one CEnergy per "energy" node in file order, so
 * an energy's index in m_energies is its position in the config. loadResources and freeResources
 * forward to every entry.
 */
using System.Linq;
using com.zenmetor.shared;

public class CEnergyManager : CItemManager
{
    internal static string ENERGY_CONFIG = "res/common/configs/energy.xml";

    /// <summary>
    /// Filled once by the constructor; getEnergyItem and getItemByInternalId both treat their
    /// argument as an index into this list.
    /// </summary>
    private CVector<CEnergy> m_energies = new CVector<CEnergy>();

    public CEnergyManager()
    {
        XDictionary energyListNode = DataLoader.Instance.LoadDictFromTextFile(ENERGY_CONFIG, "energylist");
        int cntEnergy = energyListNode.ItemCount("energy");

        for (int cntItem = 0; cntItem < cntEnergy; cntItem++)
        {
            XDictionary pNode = energyListNode.GetListItem("energy", cntItem);

            CEnergy energy = new CEnergy();

            energy.init(pNode);

            m_energies.AddElement(energy);
        }
    }

    public void Dispose()
    {
        for (int i = 0; i < m_energies.Size(); ++i)
            m_energies[i] = null;
    }

    public override void loadResources()
    {
        for (int i = 0; i < m_energies.Size(); ++i)
            m_energies[i].loadResources();
    }

    public override void freeResources()
    {
        for (int i = 0; i < m_energies.Size(); ++i)
            m_energies[i].releaseResources();
    }

    public CEnergy getEnergyById(int id)
    {
        return (CEnergy)getItemById(id);
    }

    public override int getItemsCount()
    {
        return m_energies.Size();
    }

    public CEnergy getEnergyItem(int i)
    {
        if (i >= m_energies.Size())
            return null;

        return m_energies.ElementAt(i);
    }

    public void onTabStartup()
    {
    }

    /// <summary>
    /// Internal ids are list positions: id 2 returns the third energy node read from the config,
    /// and an id equal to or past the count returns null.
    /// </summary>
    protected override CItem getItemByInternalId(int id)
    {
        if (id >= m_energies.Size())
        {
            return null;
        }

        return m_energies.ElementAt(id);
    }
};
