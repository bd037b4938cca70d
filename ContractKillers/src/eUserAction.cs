/// <summary>
/// Eight user action choices, numbered 0 (yes) to 7 (recover password).
/// </summary>
public enum eUserAction : int
{
	USER_ACTION_YES = 0,
	USER_ACTION_NO,
	USER_ACTION_OK,
	USER_ACTION_CANCEL,
	USER_ACTION_REGISTER,
	USER_ACTION_LOGIN,
	USER_ACTION_GUEST,
	USER_ACTION_RECOVER_PASSWORD
};
