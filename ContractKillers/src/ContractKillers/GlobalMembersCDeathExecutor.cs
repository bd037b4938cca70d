/*
 * Attaches a CDeathExecutor to a unit mind and starts it at once. The death variant passes true
 * and a death position; the tranquillize variant passes false and sets no position. Both do
 * nothing when the mind is null.
 */
using com.zenmetor.shared;

namespace ContractKillers
{
	public static class GlobalMembersCDeathExecutor
	{
		public static void AddDeathExecutorExecutor(CUnitMind pUnitMind, vec3 deathPos)
		{
			if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
			{
				return;
			}
			
			CDeathExecutor executor = new CDeathExecutor(pUnitMind, true);
			executor.SetDeathPosition(deathPos);
			pUnitMind.AddExecutor(executor);
			executor.OnStart();
		}
		
		public static void AddTranquillizeExecutorExecutor(CUnitMind pUnitMind)
		{
			if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
			{
				return;
			}
			
			CDeathExecutor executor = new CDeathExecutor(pUnitMind, false);
			pUnitMind.AddExecutor(executor);
			executor.OnStart();
		}
	}
}
