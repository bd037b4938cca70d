using System;

/// <summary>
/// Save-game record holding a checksum and a learning state; the state defaults to
/// LEARNING_NOT_COMPLETED, the enum's first value.
/// </summary>
public class tSGData
{
    public enum LearningState
    {
        LEARNING_NOT_COMPLETED,
        LEARNING_COMPLETED, 
        LEARNING_DELAYED
    };

    public UInt32			m_checksum;
	public LearningState	m_learning;
}
