/// <summary>
/// Window that calls SetInterrupt(0) once, on its third Update call, and afterwards only keeps
/// counting.
/// </summary>
public class CIntermediateState : Window
{
    int m_updateCount;

    public CIntermediateState()
        : base(false)
    {
        m_updateCount = 0;
    }

    // common window meth.
    public override void Update()
    {
        if (2 == m_updateCount)
        {
            SetInterrupt(0);
        }
        m_updateCount++;
    }
}
