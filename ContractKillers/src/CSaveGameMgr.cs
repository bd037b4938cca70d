/// <summary>
/// Holds the in-memory save data and a checksum-failure flag. Reset swaps in a fresh tSGData, so
/// the learning state returns to its enum default, LEARNING_NOT_COMPLETED.
/// </summary>
public class CSaveGameMgr
{
    /// <summary>
    /// The file name is kept as a char array ending in '\0'.
    /// </summary>
    internal static char[] kwcsSGFileName = { 's', 'a', 'v', 'e', 'd', 'h', '3', 'd', '.', 'd', 'a', 't', '\0' };

    public bool m_checksumFailed;
    
    public tSGData m_sgData = new tSGData();

    public CSaveGameMgr()
    {
        m_checksumFailed = false;
        Reset();
    }

    public void Dispose()
    {
    }

    public void Reset()
    {
        m_sgData = new tSGData();
    }

    public tSGData.LearningState getLearning()
    {
        return m_sgData.m_learning;
    }

    public void setLearning(tSGData.LearningState learning)
    {
        m_sgData.m_learning = learning;
    }
    public bool GetChecksumFailed()
    {
        return m_checksumFailed;
    }

}
