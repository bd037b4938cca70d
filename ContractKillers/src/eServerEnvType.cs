/// <summary>
/// Server environments: undefined (-1), then local (0) to prod; COUNT is 5.
/// </summary>
public enum eServerEnvType : int
{
	SERVER_ENV_UNDEFINED = -1,
	SERVER_ENV_LOCAL = 0,
	SERVER_ENV_DEV,
	SERVER_ENV_STAGE,
	SERVER_ENV_PREPROD,
	SERVER_ENV_PROD,
	SERVER_ENV_COUNT
};
