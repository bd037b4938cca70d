/*
 * Keeps the player's running totals (score, kills, head shots and best hunt) in one tHSData
 * record, stored in the application data file named by kwcsHSFileName. Each setter changes one
 * field and then writes the whole record back. A failed Read resets the record and writes the
 * defaults, so the file exists afterwards.
 */
using System.Xml.Serialization;

public class CHighscoreMgr
{
    internal static string kwcsHSFileName = "hs.dat";
    static public char[] kwszNoName = new char[] { 'x', 'x', 'x', '\0' };

    protected bool m_checksumFailed;
    protected tHSData m_hsData = new tHSData();

    public CHighscoreMgr()
    {
        m_checksumFailed = false;
        Reset();
    }

    public void Reset()
    {
        m_hsData = new tHSData();
    }

    public bool Read()
    {
        bool retVal = false;
        m_checksumFailed = false;
        retVal = com.zenmetor.shared.CFileUtil.ReadApplicationDataFile(kwcsHSFileName, m_hsData.ToByteArray(), (uint)m_hsData.GetArrSize());

        // When the file can't be read, the defaults are written so later reads find a file; the
        // method still returns false so callers can tell the saved totals were not loaded.
        if (!retVal)
        {
            Reset();
            Write();
        }

        return retVal;
    }

    public bool Write()
    {
        return com.zenmetor.shared.CFileUtil.SafeWriteApplicationDataFile(kwcsHSFileName, m_hsData.ToByteArray(), (uint)m_hsData.GetArrSize());
    }

    public bool GetChecksumFailed()
    {
        return m_checksumFailed;
    }

    public void SetTotalScore(int value)
    {
        m_hsData.m_totalScore = value;
        Write();
    }

    public void SetTotalKills(int value)
    {
        m_hsData.m_totalKills = value;
        Write();
    }

    public void SetTotalHeadShots(int value)
    {
        m_hsData.m_totalHeadShots = value;
        Write();
    }

    public void SetBestHunt(int value)
    {
        m_hsData.m_bestHunt = value;
        Write();
    }

    public float GetTotalScore()
    {
        return m_hsData.m_totalScore;
    }

    public float GetTotalKills()
    {
        return m_hsData.m_totalKills;
    }

    public float GetTotalHeadShots()
    {
        return m_hsData.m_totalHeadShots;
    }

    public float GetBestHunt()
    {
        return m_hsData.m_bestHunt;
    }
}
