using System;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace com.zenmetor.m3g.impl.engine
{
	/// <summary>
	/// A process-wide singleton holding the graphics device and content managers. Initialize must
	/// run before any static getter is used.
	/// </summary>
	public class Engine : IDisposable
	{
		/// <summary>
		/// Dispose method, disposing the ContentManager
		/// </summary>
		~Engine()
		{
			// From the finalizer no managed state is touched, because other managed objects may
			// already be finalized.
			this.Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose(Boolean disposing)
		{
			// if this is a dispose call dispose on all state you 
			// hold, and take yourself off the Finalization queue.
			if ( disposing )
				if (_internalContentManager != null) {
					_internalContentManager.Dispose();
					_internalContentManager = null;
				}
		}
		#region DETAIL SPACE-----------------------------------------------
		private static Engine _instance;
		private GraphicsDevice _device;
		private ContentManager _internalContentManager;
		private ContentManager _customContentManager;

		private static Engine getInstance()
		{
			if ( _instance == null )
				throw new InvalidOperationException( "Engine must be initialized first" );
			return _instance;
		}

		public static void Initialize( GraphicsDevice graphicsDevice, ContentManager contentManager )
		{
			// A second Initialize is ignored, even with a different device or manager.
			if ( _instance != null ) {
				return;
			}
			_instance = new Engine( graphicsDevice, contentManager );
		}

		public static void Destroy()
		{
			if ( _instance == null ) {
				return;
			}
			// Disposes only the internal loader; the caller's ContentManager is left to the
			// caller.
			_instance.Dispose();
			_instance = null;
		}

		/// <summary>
		/// the graphics device return
		/// </summary>
		/// <returns></returns>
		internal static GraphicsDevice GetGraphicsDevice()
		{
			return getInstance()._device;
		}

		/// <summary>
		///  Returns the engine's content manager
		/// </summary>
		internal static ContentManager GetContentManager()
		{
			return getInstance().getContentManager();
		}

		/// <summary>
		/// A constructor for an M3g Engine impl object
		/// </summary>
		private Engine( GraphicsDevice graphicsDevice, ContentManager contentManager )
		{
			if ( graphicsDevice == null )
				throw new ArgumentNullException( "graphicsDevice" );
			if ( contentManager == null )
				throw new ArgumentNullException( "contentManager" );
			_device = graphicsDevice;
			// A separate loader is built from the caller's services, so disposing it does not
			// unload the caller's content.
			_internalContentManager = new Support.ContentLoader( contentManager.ServiceProvider );
			_internalContentManager.RootDirectory = contentManager.RootDirectory;
			_customContentManager = contentManager;
		}
		
		/// <summary>
		/// internal proxy to the ContentManager
		/// </summary>
		ContentManager getContentManager()
		{
			// Re-synced on every call, so a later change to the caller's root directory is
			// followed.
			_internalContentManager.RootDirectory = _customContentManager.RootDirectory;
			return _internalContentManager;
		}
		#endregion
	}  // class

}
