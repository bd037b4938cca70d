using com.zenmetor.shared;

/// <summary>
/// Energy refill from energy.xml; its only stat is the energy it gives ("energy_gain").
/// </summary>
public class CEnergy : CItem
{
    private int m_energyGain;

    public CEnergy() : base(0)
    {
    }

    public int GetEnergyGain()
    {
        return m_energyGain;
    }

    /// <summary>
    /// Never owned: the argument is ignored and each call adds the energy, up to the maximum.
    /// </summary>
    public override void setAvailable(bool available)
    {
        DRADARIA_Player.GetInstance().AddEnergy(m_energyGain);
    }

    public override CItem.EItemTypes getType()
    {
        return CItem.EItemTypes.TYPE_ENERGY;
    }

    protected override void ParseStats(XDictionary stats)
    {
        base.ParseStats(stats);
        m_energyGain = CXmlHelper.GetAttributeValue(stats, "energy_gain").ToInt();
    }

    protected override XString getUIDString()
    {
        return XString.Format("energy_{0}", getId());
    }
}
