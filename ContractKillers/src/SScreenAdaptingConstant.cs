/// <summary>
/// Holds one int per screen class (hvga, vga, xga) and converts implicitly to the one matching the
/// current screen, with -1 meaning unset.
/// </summary>
public class SScreenAdaptingConstant
{
	//In case we need any other screen layout changes
	
	public int m_hvga;
	public int m_vga;
	public int m_xga;

	public SScreenAdaptingConstant(int hvga = -1, int vga = -1, int xga = -1)
	{
		m_hvga = hvga;
		m_vga = vga;
		m_xga = xga;
	}
	
	public static implicit operator float(SScreenAdaptingConstant s)
	{
		return (int)s;
	}
	public static implicit operator int(SScreenAdaptingConstant s)
	{
		// XGA prefers m_xga, then m_vga; VGA prefers m_vga, then m_xga; otherwise m_hvga, even if
		// -1. For example, (10, 20, -1) gives 20 on XGA.
		if(s.m_xga != -1 && App.IsXGA())
		{
			return s.m_xga;
		}
		else if(s.m_vga != -1 && App.IsXGA())
		{
			return s.m_vga;
		}
		else if(s.m_vga != -1 && App.IsVGA())
		{
			return s.m_vga;
		}
		else if(s.m_xga != -1 && App.IsVGA())
		{
			return s.m_xga;
		}
		else
		{
			return s.m_hvga;
		}
	}
}
