using System;
using System.Collections.Generic;

namespace DLCFramework
{
	/// <summary>
	/// Tracks per object when a cloud refresh was last sent and last answered, to throttle repeated
	/// refreshes.
	/// </summary>
	public class NetworkActionTimeTracker
	{
		public class ActionTimeRecord
		{
			public DateTime? LastOutgoingQuery = null; //When the last web request was sent for the particular object.
			public DateTime? LastIncomingSuccessfulResponse = null; //When was the last succesful web response received for the particular object.
		}

		/// <summary>
		/// Gets a previous request for the particular key.
		/// </summary>
		/// <param name="key">The key identifying that the query was requested earlier</param>
		/// <returns>null, if no previous request was sent, or if the Unregister method was called after the last call for the specified key.
		/// The previous query send time, otherwise.</returns>
		public ActionTimeRecord this[object key]
		{
			get
			{
				// Reading through the indexer creates an empty record for an unknown key, so it
				// never returns null.
				EnsureKeyExists(key);
				return mapObjectToActionTimeRecord[key];
			}
		}

		/// <summary>
		/// Record the current time against the key(object) specified here. This must(and should) be called before a web request is set out to the cloud
		/// for getting an update to the local object. Time and condition specific checks (if the local data is already fresh enough) must be done prior to 
		/// this call.
		/// </summary>
		/// <param name="obj">The object on which you wish to record a request for a refresh from the cloud.</param>
		public void RecordOutgoingQueryAttempt(object obj)
		{
			EnsureKeyExists(obj);
			// Uses local time, as does the check in IsReadyForNextAction, so both sides compare
			// the same clock.
			mapObjectToActionTimeRecord[obj].LastOutgoingQuery = DateTime.Now;
		}

		public void RecordIncomingSuccessfulResponse(object obj)
		{
			EnsureKeyExists(obj);
			mapObjectToActionTimeRecord[obj].LastIncomingSuccessfulResponse = DateTime.Now;
		}

		public void Remove(object obj)
		{
			// Removing a key makes the object count as ready again on the next check.
			mapObjectToActionTimeRecord.Remove(obj);
		}

		/// <summary>
		/// Checks if the object is ready to proceed its next action(refreshFromCloud). If the object exists in the mapping of
		/// registered object and key, and a previous request time for that object is known, then the method will do a time check to make sure
		/// that sufficiently time has elapsed and the action is worth being repeated. If sufficient time has not elapsed from the previous
		/// action, the method will return false.
		/// This method is generic and not limited to Friends per se. A class that wishes to implement this tracker can map that objects to itself to keep
		/// track of when the data was last fetched
		/// </summary>
		/// <param name="obj">The object under test if it is ready to be acted on its next action(refreshFromCloud)</param>
		/// <returns>True if: the object in question is not registered, a prevoius query time is not known, OR sufficient time 
		/// has elapsed from the previous query time. False if: A successful response was received for the previous request OR sufficient time
		/// has not still elapsed since the lat request attempt.</returns>
		public bool IsReadyForNextAction(object obj)
		{
			ActionTimeRecord actionRecord;
			mapObjectToActionTimeRecord.TryGetValue(obj, out actionRecord);

			// Once a successful response is recorded, this returns false forever for that object
			// until Remove is called.
			return
				(actionRecord == null) ||
				(!actionRecord.LastOutgoingQuery.HasValue) ||
				(actionRecord.LastOutgoingQuery.HasValue && !actionRecord.LastIncomingSuccessfulResponse.HasValue && actionRecord.LastOutgoingQuery.Value + refreshFromCloudInterval < DateTime.Now);
		}

		private void EnsureKeyExists(object key)
		{
			// Keys are compared by the dictionary's default equality, so distinct objects with
			// equal values share one record.
			if (!mapObjectToActionTimeRecord.ContainsKey(key))
				mapObjectToActionTimeRecord.Add(key, new ActionTimeRecord());
		}

		private TimeSpan refreshFromCloudInterval = TimeSpan.FromSeconds(30);

		//set the type here as friends for the Friend Class, some other type for other class
		private Dictionary<object, ActionTimeRecord> mapObjectToActionTimeRecord = new Dictionary<object, ActionTimeRecord>();
	}
}
