/// <summary>
/// Login steps run inside CNGSLoginFlow. A step's Prepare calls Excute; the version step uses it to
/// ask the local user to check server version compatibility. OnEvent moves the flow on only when
/// that check succeeds. Each step reports its class id through GetClassId.
/// </summary>
public enum eLoginStepState { Prepare, Waiting, Done }
public abstract class CNGSLoginStep
{
	protected const uint ClassId_CNGSLoginFlow					= 0x916DA8FD;

	protected const uint ClassId_CNGSLoginStep_CheckVersion		= 0x81A8233F;

	protected const uint ClassId_CNGSLoginStep_SocialNetwork	= 0x90E4B4FA;
	
	protected const uint ClassId_CNGSLoginStep_LoadFriendsList	= 0xE0F9E913;

	
	public const uint ClassId_CNGSLoginStep_CheckOverrideData   = 0xD5386ED3;
	
	
	protected uint m_class;
	protected int m_snType;
	
	public CNGSLoginStep()
	{
		m_class = ClassId_CNGSLoginFlow;
		m_snType = -1;
	}
	
	public virtual void Prepare()
	{
		Excute();
	}
	
	public virtual void Excute()
	{
		
	}
	
	public abstract void OnEvent(eLoginFlowEvent e, string processString);
	
	public virtual uint GetClassId()
	{
		return m_class;
	}
	
	public virtual int GetSnType()
	{
		return m_snType;
	}
}
public class CNGSLoginStep_CheckVersion : CNGSLoginStep
{
	public CNGSLoginStep_CheckVersion()
	{
		m_class = ClassId_CNGSLoginStep_CheckVersion;
	}

	public override void Excute()
	{
        CNGS.GetInstance().GetLocalUser().CheckServerVersionCompatibility();
	}
	
	public override void OnEvent(eLoginFlowEvent e, string processString)
	{
		// Any other event, including a failed check, is ignored here, so the flow stays on this
		// step.
		if(e == eLoginFlowEvent.LFW_VersionSuccess)
			CNGSLoginFlow.GetInstance().NextStep();
	}
	
}
