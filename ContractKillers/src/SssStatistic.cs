/// <summary>
/// Current, summed and peak values of one integer statistic.
/// </summary>
internal struct SssStatistic
{
    public int m_Current;
    public int m_Sum;
    public int m_Peak;
}
