/*
 * Singleton factory that builds the app's executor, registry and resource manager. The resource
 * manager it creates is a CResourceManager_v3.
 */
using System.Linq;

namespace com.zenmetor.shared
{       
    public class CGameAppFactory : CAppFactory
    {
    
    	public static CGameAppFactory CreateInstance()
		{
			if(CAppFactory.m_instance == null)
			{
				CAppFactory.m_instance = new CGameAppFactory();
			}
			// If another CAppFactory subclass already set m_instance, the "as" cast returns null.
			return CAppFactory.m_instance as CGameAppFactory;
		}
		
		/* OVERRIDES from CAppFactory */
		public override CAppExecutor CreateExecutor() 
		{
			return new CAppExecutor();
		}
		
		public override CRegistry CreateRegistry()
		{
			return new CRegistry();
		}
		
		public override CResourceManager CreateResourceManager() 
		{
			return new CResourceManager_v3();
		}
	}
}
