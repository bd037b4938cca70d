/*
 * Quick-game data that adds one signed-byte player position to the base game data. Serialize
 * writes the position after the base fields, and DeSerialize reads it back in the same order.
 * Reset and game start both set it back to zero, and finishing a game leaves it as it is.
 */
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class CDH_QuickGameData : CDH_BasicGameData
{
    sbyte m_player_position;

    //--------------------------------
    //      battle settings
    //--------------------------------       

    public CDH_QuickGameData()
    {
        m_player_position = 0;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    //---------------------------------
    //      save/load game data
    //---------------------------------
    public override void Serialize(DataOutputStream dos)
    {
        base.Serialize(dos);

        // This must stay after base.Serialize, matching the read order in DeSerialize, or the
        // saved bytes are read back into the wrong fields.
        SerializeValue(m_player_position, dos);
    }

    public override void DeSerialize(JDataInputStream jdis)
    {
        base.DeSerialize(jdis);

        DeSerializeValue(ref m_player_position, jdis);
    }

    public sbyte GetPlayerPosition()
    {
        return m_player_position;
    }

    public void SetPlayerPosition(sbyte pos)
    {
        m_player_position = pos;
    }

    override protected void ResetImpl()
    {
        m_player_position = 0;
    }

    override protected void FinishGameImpl()
    {
    }

    override protected void StartGameImpl()
    {
        // Starting a game goes through the reset, so every game begins at position 0.
        ResetImpl();
    }
}
