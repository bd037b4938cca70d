/*
 * When download tracing is enabled, builds a trace line tagged with the thread id and a precise
 * time; calls are kept only in DEBUG builds.
 */
using System;
using System.Threading;

namespace DLCFramework
{
	public static class FDM
	{
		[System.Diagnostics.Conditional("DEBUG")]
		public static void DbgOutput(string msg)
		{
			if (FileDownloadManager.TracingEnabled)
			{
				string s = String.Format("FDM: TID {0:00} @{1}: {2}",
					Thread.CurrentThread.ManagedThreadId,
					Utility.DbgDateTimeToPreciseTimeString(DateTime.Now), msg);
			}
		}
	}
}
