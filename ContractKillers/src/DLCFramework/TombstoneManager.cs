using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Phone.Shell;

namespace DLCFramework
{
	/// <summary>
	/// Singleton that saves and restores per-component state files in isolated storage. Handlers
	/// receive a stream and a flag: true means write state, false means read it back.
	/// </summary>
	public class TombstoneManager
	{
		/// <summary>
		/// Every component's state file sits in this one directory, named after the component.
		/// </summary>
		private const string TombstoneDataDirectory = "$_TombstoneData_$";
		
		/// <summary>
		/// Handlers are kept as stacks so that saving runs in reverse registration order, with the
		/// newest component first.
		/// </summary>
		private Stack< KeyValuePair< string, Action< Stream, bool > > > tombstoneHandlerStack;
		private Stack< KeyValuePair< string, Action< Stream, bool > > > gameExitHandlerStack;
		private bool rehydrateFromMOW;
		private bool useOverriddenState;

		public static TombstoneManager Instance
		{
			get;
			private set;
		}

		public TombstoneManager(bool rehydrated_from_MOW)
		{
			// The most recently constructed manager replaces any earlier Instance, and the event
			// handlers of the earlier one stay attached.
			Instance = this;
			
			this.rehydrateFromMOW = rehydrated_from_MOW;
			this.useOverriddenState = false;

			// Initialize our stacks
			tombstoneHandlerStack = new Stack< KeyValuePair< string, Action< Stream, bool > > >(3);
			gameExitHandlerStack = new Stack< KeyValuePair < string, Action < Stream, bool > > >(3);

			// Register for DeActivate (tombstone) and OnClose (game exit) events
			PhoneApplicationService.Current.Deactivated += (object o, DeactivatedEventArgs e) =>
			{
				// Make sure our directory is there
				IsoStorageHelpers.IsoStore.CreateDirectory(TombstoneDataDirectory);

				// Create a temporary queue
				Queue< KeyValuePair< string, Action< Stream, bool > > > tempQueue = new Queue< KeyValuePair< string, Action< Stream, bool > > >();

				// Run through our stack and notify in REVERSE order all of our components to tombstone, and persist its state
				while (this.tombstoneHandlerStack.Count > 0)
				{
					// Popping empties the stack, so every pair goes into tempQueue to be pushed
					// back afterwards. Re-pushing in pop order reverses the stack, so the next
					// save runs oldest-first.
					KeyValuePair < string, Action < Stream, bool > > pair = this.tombstoneHandlerStack.Pop();
					string fileName = GetTombstoneFileName(pair.Key);

					// Create and open the file in writable mode
					var stream = IsoStorageHelpers.IsoStore.OpenFile(fileName, FileMode.Create, FileAccess.Write);
					// The handler must not close or keep the stream, because it is closed right
					// after the call returns.
					pair.Value.Invoke(stream, true); // Tombstone!
					stream.Close(); // Done

					// Add to our temp queue
					tempQueue.Enqueue(pair);
				}

				// Re-add all from our queue back into the stack
				while (tempQueue.Count > 0)
				{
					// After this loop the stack holds the same handlers with their order reversed.
					tombstoneHandlerStack.Push(tempQueue.Dequeue());
				}
			};

			// On exit the popped pairs are queued but never pushed back, so the exit stack is
			// empty afterwards. This is harmless because the process is ending.
			PhoneApplicationService.Current.Closing += (object o, ClosingEventArgs e) =>
			{
				// Make sure our directory is there
				IsoStorageHelpers.IsoStore.CreateDirectory(TombstoneDataDirectory);

				// Create a temporary queue
				Queue<KeyValuePair<string, Action<Stream, bool>>> tempQueue = new Queue<KeyValuePair<string, Action<Stream, bool>>>();
				
				// Run through our stack and notify in REVERSE order all of our components to tombstone, and persist its state
				while (this.gameExitHandlerStack.Count > 0)
				{
					KeyValuePair<string, Action<Stream, bool>> pair = this.gameExitHandlerStack.Pop();
					string fileName = GetTombstoneFileName(pair.Key);

					// Create and open the file in writable mode
					Stream stream = IsoStorageHelpers.IsoStore.OpenFile(fileName, FileMode.Create, FileAccess.Write);
					pair.Value.Invoke(stream, true); // This is like tombstoning, but we're only calling it to persist the component's state
					stream.Close(); // Done
					
					// Add to our temp queue
					tempQueue.Enqueue(pair);
				}
			};
		}

		/// <summary>
		/// Restores one component from its tombstone file, then deletes the file so the state is
		/// applied once only. A missing file means nothing was saved, and the handler is not
		/// called.
		/// </summary>
		private void NotifyActivating(KeyValuePair< string, Action< Stream, bool > > pair)
		{
			// ONLY COMES IN HERE IF we were TOMBSTONED or launched from a hard exit
			string fileName = GetTombstoneFileName(pair.Key);
			if (IsoStorageHelpers.IsoStore.FileExists(fileName))
			{
				// Open the file in readable mode
				using (var stream = IsoStorageHelpers.IsoStore.OpenFile(fileName, FileMode.Open, FileAccess.Read))
				{
					// Make sure we actually have data (ONLY added so that Location Services would actually start tombstoning properly...odd...)
					if (stream.Length > 0)
					{
						// The handler is not called for an empty file, but the file is still
						// deleted below.
						pair.Value.Invoke(stream, false); // Activate!
					}

					// Done
				}

				// Now clear the file
				IsoStorageHelpers.IsoStore.DeleteFile(GetTombstoneFileName(pair.Key));
			}
		}

		/// <summary>
		/// Does the same as NotifyActivating, but it is reached from exit registration on a fresh
		/// start.
		/// </summary>
		private void NotifyStarting(KeyValuePair< string, Action< Stream, bool > > pair)
		{
			// ONLY COMES IN HERE IF we completely closed/exited this component and restarted it
			string fileName = GetTombstoneFileName(pair.Key);
			if (IsoStorageHelpers.IsoStore.FileExists(fileName))
			{
				// Open the file in readable mode
				using (var stream = IsoStorageHelpers.IsoStore.OpenFile(fileName, FileMode.Open, FileAccess.Read))
				{
					// Make sure we actually have data (ONLY added so that Location Services would actually start tombstoning properly...odd...)
					if (stream.Length > 0)
					{
						pair.Value.Invoke(stream, false); // Activate!
					}

					// Done
				}

				// Now clear the file
				IsoStorageHelpers.IsoStore.DeleteFile(GetTombstoneFileName(pair.Key));
			}
		}
		
		#region Public Methods

		// !IMPORTANT NOTE: Microsoft's documentation on this is horridly wrong. See this URL: http://msdn.microsoft.com/en-us/library/windowsphone/develop/ff941099(v=vs.105).aspx#WhyIsMyPageHavingStateRestoredWhenItsLaunchedAfterAHardExit
		public bool WasLaunchedFromTombstoned
		{
			get
			{
				// True on a plain Launch, and also when the constructor flag was set.
				// OverrideLaunchState forces false for the rest of the run.
				return (!this.useOverriddenState) && ((this.rehydrateFromMOW) || (PhoneApplicationService.Current.StartupMode == StartupMode.Launch));
			}
		}

		public void OverrideLaunchState()
		{
			// The flag is never cleared. Once set, tombstone restores are skipped and exit-state
			// restores run on every later registration.
			this.useOverriddenState = true;
		}

		// Registers handler with MOW for tombstone handling
		public void RegisterForTombstoning(string component_name, Action<Stream, bool> callback)
		{
			// The component name is also the file name, so it must be unique and valid as a file
			// name. A duplicate name shares and overwrites the same file.
			var new_pair = new KeyValuePair<string, Action<Stream, bool>>(component_name, callback);
			
			this.tombstoneHandlerStack.Push(new_pair);

			// special case...if we are initializing our handler, but we are actually pre-activated, then go ahead and kick off
			if (this.WasLaunchedFromTombstoned)
			{
				// State is restored at registration time, so the component must be ready to read
				// state when it registers.
				NotifyActivating(new_pair);
			}
		}

		// Registers handler with MOW for game exit handling
		public void RegisterForExiting(string component_name, Action< Stream, bool > callback)
		{
			var new_pair = new KeyValuePair< string, Action< Stream, bool > >(component_name, callback);

			this.gameExitHandlerStack.Push(new_pair);

			// special case...if we are initializing our handler, but we are actually pre-activated, then go ahead and kick off
			if (!this.WasLaunchedFromTombstoned)
			{
				// Exit-saved state is restored only when the launch is not treated as coming from
				// a tombstone.
				NotifyStarting(new_pair);
			}
		}

		// Un Registers handler with MOW
		// The LIFO constraint imposes a performance penalty if your handler doesn't unregister in LIFO order
		public void UnregisterForTombstoning(string component_name)
		{
			// Do we have a match at the top of the stack?
			KeyValuePair<string, Action<Stream, bool>> peek = this.tombstoneHandlerStack.Peek();

			// Peek throws on an empty stack, so at least one handler must be registered when this
			// is called.
			if (peek.Key == component_name)
			{
				// We are first in the stack, so we can just pop
				this.tombstoneHandlerStack.Pop();

				// Done
				return;
			}

			Queue< KeyValuePair < string, Action < Stream, bool > > > tempStack = new Queue< KeyValuePair < string, Action < Stream, bool > > >();

			// Every entry above the match is popped and queued. The match itself is dropped, and
			// an unknown name empties the whole stack into the queue.
			while ((this.tombstoneHandlerStack.Count > 0) && peek.Key != component_name)
			{
				peek = this.tombstoneHandlerStack.Pop();
				if (peek.Key != component_name)
				{
					tempStack.Enqueue(peek);
				}
			}

			// Pushing back in queue order reverses the surviving entries relative to their earlier
			// order.
			while (tempStack.Count > 0)
			{
				this.tombstoneHandlerStack.Push(tempStack.Dequeue());
			}
		}

		#endregion

		#region Private Methods

		// Calculates a predictable filename for saving our Tombstone data for this handler
		private static string GetTombstoneFileName(string component_name)
		{
			// For example, "Audio" maps to "$_TombstoneData_$/Audio".
			return Path.Combine(TombstoneDataDirectory, component_name);
		}

		// If we terminated normally, then cleanup junky tombstone data, if any
		private void CleanupTombstoneData()
		{
			try
			{
				// Any I/O failure while deleting files or the directory is ignored, so cleanup is
				// best-effort.
				string[] files = IsoStorageHelpers.IsoStore.GetFileNames(Path.Combine(TombstoneDataDirectory, "*.*"));

				foreach (string f in files)
				{
					IsoStorageHelpers.IsoStore.DeleteFile(Path.Combine(TombstoneDataDirectory, f));
				}

				IsoStorageHelpers.IsoStore.DeleteDirectory(TombstoneDataDirectory);
			}
			catch
			{
				// Really don't care...
			}
		}

		#endregion

		/// <summary>
		/// The constructor stores itself in Instance, so the new object does not need to be kept.
		/// </summary>
		public static void Initialize(bool rehydrated_from_MOW)
		{
			// Create new instance
			new TombstoneManager(rehydrated_from_MOW);
		}

	} // END class
} // END namespace
