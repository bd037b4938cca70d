/// <summary>
/// Login stages a sign-in service reports to CNGSLocalUser.CNGSHandleUserLogin, by the codes that
/// method handles (0 logged in, 11 failed).
/// </summary>
public static class CNGSApplet
{
    public static class eLoginStages
    {
        public const int STAGE_USER_TOKEN_ISSUED = 0;
        public const int STAGE_USER_LOGIN_FAILED = 11;
    }
}
