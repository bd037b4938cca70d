/// <summary>
/// Node interrupt request: none (0), advance (1) or back (2).
/// </summary>
public enum eNodeInterrupt : int
{
	NODE_INTERRUPT_NONE = 0, 
	NODE_INTERRUPT_ADVANCE,
	NODE_INTERRUPT_BACK
};
