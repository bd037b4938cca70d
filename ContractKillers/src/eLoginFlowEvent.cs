/// <summary>
/// Login flow events; LFW_None is -1, so LFW_Success is 0 and LFW_Fail is 2.
/// </summary>
public enum eLoginFlowEvent
{
	LFW_None = -1,
	LFW_Success = 0,
	LFW_Cancel,
	LFW_Fail,
	LFW_Paused,
	LFW_Resume,
    LFW_ForceStopped,
	LFW_VersionSuccess,
	LFW_VersionInvalid,
	LFW_SessionInvalid,
	LFW_ServeConnectionError,
	LFW_NetworkConnectionError,
	LFW_AccountConflict,
	LFW_PrimaryUserChanged
}
