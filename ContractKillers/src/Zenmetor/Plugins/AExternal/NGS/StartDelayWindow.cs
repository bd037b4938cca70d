/*
 * Waits a few Update calls, then closes itself and shows the first splash screen as a modal;
 * starting at 3, this happens on the fourth Update.
 */
using com.zenmetor.shared;

namespace Zenmetor.Plugins.AExternal.NGS
{
	internal class StartDelayWindow : WindowTransparent
	{
		public StartDelayWindow()
		{
			delayFrames = 3;
		}

		public override void Update()
		{
			if (delayFrames-- <= 0)
			{
				Close();
				App.GameLayer().AddModal(new SplashWindow(SplashWindow.EType.SPLASH_FIRST));
			}
		}

		// FIELDS
		protected int delayFrames;
	}
}
