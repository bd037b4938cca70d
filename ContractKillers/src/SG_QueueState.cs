/// <summary>
/// Queue states empty, nonempty and processing; EMPTY is the zero default.
/// </summary>
public enum SG_QueueState
{
    SG_QueueState_EMPTY,
    SG_QueueState_NONEMPTY,
    SG_QueueState_PROCESSING
}
