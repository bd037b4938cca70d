/*
 * Base for scene objects, holding a user ID, an optional name, a user object and a list of
 * animation tracks that can be loaded through the content pipeline. animate bumps a process-wide
 * sequence number and calls UpdateAnimation, which runs at most once per object per sequence. It
 * walks the tracks, gathers the weighted values of consecutive tracks that share a target property
 * into one buffer, and hands each group to the subclass's ApplyTrackValues, returning the least
 * time until any track changes. find and getReferences walk objects through VisitReferences using
 * visitors, and those visitors and the value buffer are kept per thread and reused between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework.Content;

namespace com.zenmetor.m3g
{
	/// <summary>
	/// Abstract base class of scene objects, holding user data and animation tracks
	/// </summary>
	public abstract class Object3D
	{
		/// <summary>
		/// These are target property codes that AnimateTracks treats specially; all other
		/// properties go straight to the track.
		/// </summary>
		private const int TargetCrop = 259;
		private const int TargetMorphWeights = 266;
		private const int TargetScale = 270;

		/// <summary>
		/// Shared by every object and bumped only by animate; it wraps to 0 after Int32.MaxValue.
		/// </summary>
		private static int animationSequence = 0;

		[ContentSerializer( ElementName = "UserID" )]
		private uint userId;
		[ContentSerializer( ElementName = "UserName" )]
		private string userName;
		[ContentSerializer( ElementName = "UserObject", Optional = true )]
		private object userData;
		[ContentSerializer( ElementName = "AnimationTracks" )]
		private List<TrackEntry> animationTracks;
		/// <summary>
		/// Set to -1 in the constructor so the first sequence number seen always differs and
		/// triggers an update.
		/// </summary>
		[ContentSerializerIgnore]
		private int lastSequence;

		/// <summary>
		/// These fields are ThreadStatic, so each thread starts with null, which is why
		/// EnsureSharedState runs before they are used; the 4-float buffer is reused by every
		/// object on the thread, so its contents only last until the next AnimateTracks.
		/// </summary>
		[ThreadStatic]
		private static float[] sharedValues;
		[ThreadStatic]
		private static ReferenceCollector referenceCollector;
		[ThreadStatic]
		private static UserIdFinder userIdFinder;

		internal abstract Object3D CreateCopy();
		internal abstract void ApplyTrackValues( int property, float[] values );
		/// <summary>
		/// need to initialize user values with valid defaults
		/// </summary>
		internal Object3D()
		{
			userId = 0;
			userName = null;
			userData = null;
			animationTracks = new List<TrackEntry>();
			// need to recognize this thing for the first time
			lastSequence = -1;
			EnsureSharedState();
		}

		internal virtual void ReadContent( ContentReader reader )
		{
			// The read order is user ID, a has-name flag, the name if present, the user object,
			// the track count and then the tracks.
			userId = reader.ReadUInt32();
			bool hasName = reader.ReadBoolean();
			if ( hasName ) {
				userName = reader.ReadString();
			}
			userData = reader.ReadObject<System.Object>();
			int trackCount = reader.ReadInt32();
			for ( int i = 0; i < trackCount; i++ ) {
				// The callback runs when the shared track is resolved, which may be after this
				// method returns, and addAnimationTrack rejects a track already attached.
				reader.ReadSharedResource<AnimationTrack>( addAnimationTrack );
			}
		}
		/// <summary>
		/// duplication constructor
		/// </summary>
		/// <param name="original"></param>
		internal Object3D( Object3D original )
		{
			userId = original.userId;
			if ( original.animationTracks != null ) {
				// Only the list is new, so the copy and the original share the same AnimationTrack
				// instances and the same user object.
				animationTracks = new System.Collections.Generic.List<TrackEntry>( original.animationTracks.Count );
				animationTracks.AddRange( original.animationTracks );
			}
			userData = original.userData;
			EnsureSharedState();
		}

		private void EnsureSharedState()
		{
			// The three per-thread objects are created together the first time this thread gets
			// here, keyed on sharedValues alone.
			if ( sharedValues == null ) {
				sharedValues = new float[4];
				referenceCollector = new ReferenceCollector();
				userIdFinder = new UserIdFinder();
			}
		}

		/// <summary>
		/// Updates the animated properties of this object and everything below it
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public int animate( Int32 time )
		{
			// A new sequence number on each call lets UpdateAnimation tell a fresh pass from a
			// repeat visit.
			if ( animationSequence < Int32.MaxValue )
				animationSequence++;
			else
				animationSequence = 0;
			return UpdateAnimation( time, animationSequence );
		}

		/// <summary>
		/// Animates this object once per animation sequence
		/// </summary>
		/// <param name="objTime"></param>
		/// <param name="newAnimationSequence"></param>
		internal int UpdateAnimation( int objTime, int newAnimationSequence )
		{
			// Int32.MaxValue means no pending change, and it is returned unchanged when this
			// object was already animated in this sequence, so an object reached through several
			// parents is animated once.
			int minTime = Int32.MaxValue;
			if ( lastSequence != newAnimationSequence ) {
				lastSequence = newAnimationSequence;
				minTime = AnimateTracks( objTime );
				int localTime = GetLocalUpdateTime( objTime, newAnimationSequence );
				if ( localTime < minTime ) {
					minTime = localTime;
				}
			}
			return minTime;
		}

		private Int32 AnimateTracks( Int32 objTime )
		{
			Int32 minTime = Int32.MaxValue;
			// Int32.MinValue works as a sentinel so the first track always starts a new property
			// group.
			System.Int32 currentProperty = System.Int32.MinValue;
			System.Single[] values = null;
			System.Boolean pending = false;
			EnsureSharedState();

			for ( System.Int32 i = 0; i < animationTracks.Count; i++ ) {
				AnimationTrack animationTrack = animationTracks[i].Track;
				System.Int32 property = animationTrack.getTargetProperty();
				if ( property != currentProperty ) {
					// When the property changes, the finished group is applied before the buffer
					// is reused, so tracks for the same property only combine when they are
					// adjacent in the list.
					if ( pending ) {
						ApplyTrackValues( currentProperty, values );
						pending = false;
					}
					currentProperty = property;
					if ( property == TargetMorphWeights ) {
						// Morph weights use the mesh's own buffer instead of the 4-float one; this
						// cast throws for any object that is not a MorphingMesh.
						MorphingMesh morphingMesh = (MorphingMesh)this;
						values = morphingMesh.ClearModified();
					} else {
						values = sharedValues;
					}
				}
				System.Single weight = animationTrack.GetControllerWeight();
				// Tracks with zero weight or outside their active time are skipped, and the buffer
				// is only cleared when the first contributing track of a group arrives, so a group
				// with no contributions is never applied.
				if ( weight > 0 && animationTrack.IsActiveAt( objTime ) ) {
					if ( !pending ) {
						Array.Clear( values, 0, values.Length );
						pending = true;
					}
					int nextTime = System.Int32.MaxValue;
					int componentCount = animationTrack.getKeyframeSequence().getComponentCount();
					if ( property == TargetCrop )	{
						if ( componentCount == 2 ) {
							int cropWidth, cropHeight;
							// Objects that are not a Sprite3D are cast to Background, and the cast
							// throws for any other type.
							Sprite3D imgAsSprite3D = this as Sprite3D;
							if ( imgAsSprite3D != null ) {  // Sprite3D
								cropWidth = imgAsSprite3D.getCropWidth();
								cropHeight = imgAsSprite3D.getCropHeight();
							}
							else	{
								Background bkg = (Background)this;
								cropWidth = bkg.getCropWidth();
								cropHeight = bkg.getCropHeight();
							}
							if ( weight == 1.0f ) {
								// With a two-component crop track, the current crop size, scaled
								// by the weight, is added into slots 2 and 3.
								values[2] += cropWidth;
								values[3] += cropHeight;
							}
							else {
								values[2] += weight * cropWidth;
								values[3] += weight * cropHeight;
							}
						}
						nextTime = animationTrack.ComputeTimeToNextKey( objTime, values, weight );
					}
					else if ( property == TargetMorphWeights ) {
						nextTime = animationTrack.ComputeTimeToNextKey( objTime, values, weight );
					}
					else if ( property == TargetScale ) {
						if ( componentCount == 1 ) {
							// With a one-component scale track, whatever the call adds to
							// values[0] is added to slots 1 and 2 too, so all three axes scale
							// alike, e.g. 0 → 1.5 adds 1.5 to each.
							System.Single delta = values[0];
							nextTime = animationTrack.ComputeTimeToNextKey( objTime, values, weight );
							delta = values[0] - delta;
							values[1] += delta;
							values[2] += delta;
						}
						else {
							nextTime = animationTrack.ComputeTimeToNextKey( objTime, values, weight );
						}
					}
					else {
						nextTime = animationTrack.ComputeTimeToNextKey( objTime, values, weight );
					}
					// The earliest next-key time over all contributing tracks becomes the result.
					if ( nextTime < minTime ) {
						minTime = nextTime;
					}
				}
			}
			// The last group never sees a property change, so it is applied here.
			if ( pending ) {
				ApplyTrackValues( currentProperty, values );
			}
			return minTime;
		}

		/// <summary>
		/// Subclass specific animation, none by default
		/// </summary>
		internal virtual Int32 GetLocalUpdateTime( Int32 objTime, Int32 newAnimationSequence )
		{
			// Int32.MaxValue means no change of its own, so it never lowers the minimum in
			// UpdateAnimation.
			return System.Int32.MaxValue;
		}
		/// <summary>
		/// Duplicate method in CreateCopy form
		/// </summary>
		public Object3D duplicate()
		{
			Object3D result = CreateCopy();
			return result;
		}

		/// <summary>
		/// Find an object by its user ID by scanning the object tree
		/// </summary>
		/// <param name="userID"></param>
		/// <returns></returns>
		public Object3D find( System.Int32 userID )
		{
			EnsureSharedState();
			// The search starts with this object itself, so it is returned if its own ID matches,
			// and the result is null when nothing matches.
			userIdFinder.SetTargetUserId( userID );
			userIdFinder.Visit( this );
			return userIdFinder.GetFound();
		}

		/// <summary>
		///  Get the Object3D references of this object.
		///  If the given array is too short, an ArgumentException is thrown.
		/// </summary>
		public Int32 getReferences( Object3D[] references )
		{
			try {
				EnsureSharedState();
				// A null array makes the collector count references without storing them, which
				// gives the size needed.
				referenceCollector.SetReferences( references );
				VisitReferences( referenceCollector );
				return referenceCollector.GetCount();
			} catch ( IndexOutOfRangeException ) {
				throw new ArgumentException();
			}
		}

		internal virtual Boolean VisitReferences( IObject3DVisitor newHandler )
		{
			Int32 count = animationTracks.Count;
			for ( Int32 i = 0; i < count; i++ ) {
				// Traversal stops as soon as the visitor returns false, and that false is passed
				// back up to the caller.
				if (!newHandler.Visit( animationTracks[i].Track ) ) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// </summary>
		/// <param name="userID"></param>
		public void setUserID( System.Int32 userID )
		{
			// The int is reinterpreted as uint, so -1 is stored as UInt32.MaxValue and getUserID
			// gives -1 back.
			userId = (UInt32)userID;
		}

		/// <summary>
		/// </summary>
		public System.Int32 getUserID()
		{
			return (System.Int32)userId;
		}

		/// <summary>
		/// set the user object
		/// </summary>
		public void setUserObject( System.Object userObject )
		{
			userData = userObject;
		}

		/// <summary>
		/// get back the user object
		/// </summary>
		public System.Object getUserObject()
		{
			return userData;
		}

		/// <summary>
		/// dynamically add an AnimationTrack
		/// </summary>
		public void addAnimationTrack( AnimationTrack animationTrack )
		{
			if ( animationTrack == null )
				throw new ArgumentNullException( "animationTrack" );
			// Duplicates are detected by reference, so the same track cannot be attached twice.
			System.Int32 index = FindAnimationTrack( animationTrack );
			if ( index >= 0 )
				throw new System.ArgumentException( "Already attached to this Object3D", "animationTrack" );
			animationTracks.Add( new TrackEntry( animationTrack ) );
		}

		/// <summary>
		/// dynamically get an AnimationTrack by index
		/// </summary>
		public AnimationTrack getAnimationTrack( System.Int32 index )
		{
			// An index outside 0..count-1 throws from the List indexer.
			return animationTracks[index].Track;
		}

		/// <summary>
		/// dynamically remove an Animation track
		/// </summary>
		public void removeAnimationTrack( AnimationTrack animationTrack )
		{
			// returns -1 for empty argument, (int) 0..n if okay:
			System.Int32 index = FindAnimationTrack( animationTrack );
			// A null or unattached track is ignored without error.
			if ( index >= 0 ) {
				animationTracks.RemoveAt( index );
			}
		}

		/// <summary>
		/// retrieve AnimationTrack count
		/// </summary>
		public System.Int32 getAnimationTrackCount()
		{
			return animationTracks.Count;
		}
		/// <summary>
		///  Find the index of the given AnimationTrack, or -1
		/// </summary>
		private Int32 FindAnimationTrack( AnimationTrack anyAnimationTrack )
		{
			if ( anyAnimationTrack != null ) {
				System.Int32 count = animationTracks.Count;
				for ( System.Int32 i = 0; i < count; i++ ) {
					if ( animationTracks[i].Track == anyAnimationTrack ) {
						return i;
					}
				}
			}
			// returning error indicator
			return -1;
		}

		/// <summary>
		/// advances all attached animation tracks
		/// </summary>
		internal virtual void AdvanceTracks()
		{
			System.Int32 count = animationTracks.Count;
			for ( System.Int32 i = 0; i < count; i++ ) {
				animationTracks[i].Track.AdvanceTracks();
			}
		}

		/// <summary>
		/// Overriden ToString method.
		/// </summary>
		public sealed override System.String ToString()
		{
			// The output looks like TypeName@HASH<id"name">:{ fields }, with subclasses adding to
			// the body through AppendFields.
			System.Text.StringBuilder b = new System.Text.StringBuilder( 1024 );
			// qualified identify this class
			AppendObjectHeader( b, this );
			// Now gather the body
			b.Append( ":{ " );
			AppendFields( b );
			// all done
			b.Append( " }" );
			return b.ToString();
		}

		internal virtual void AppendFields( System.Text.StringBuilder b )
		{
			b.Append( "UserID:" );
			AppendUserId( b );
			b.Append( " AnimationTracks:{" );
			for ( System.Int32 i = 0; i < animationTracks.Count; i++ ) {
				b.Append( ' ' );
				AppendObjectHeader( b, animationTracks[i].Track );
			}
			b.Append( " }" );
			b.Append( " UserObject:" );
			if ( userData != null ) {
				// A dictionary of byte arrays keyed by uint prints each value as hex pairs plus a
				// text view, e.g. byte 0x41 shows as 41 and A; bytes outside the printable range
				// get a placeholder character in the text view.
				System.Collections.Generic.Dictionary<System.UInt32, System.Byte[]> dictionary = userData as System.Collections.Generic.Dictionary<System.UInt32, System.Byte[]>;
				if ( dictionary != null ) {
					b.Append( "{" );
					foreach ( System.UInt32 key in dictionary.Keys )
					{
						b.Append( ' ' );
						System.Byte[] bytes = dictionary[key];
						System.Char[] chars = new System.Char[bytes.Length];
						b.Append( "{ ID:" );
						b.Append( key );
						b.Append( " Value:{" );
						for ( System.Int32 j = 0; j < bytes.Length; j++ ) {
							System.Byte value = bytes[j];
							b.Append( ' ' );
							b.AppendFormat( "{0:X2}", value );
							chars[j] = ( (char)( ( value >= ' ' && value < '\u007f' ) ? ( (int)value ) : ( 46 ) ) );
						}
						b.Append( " \"" );
						b.Append( chars );
						b.Append( "\"} }" );
					}
				}
				else {
					b.Append( userData.ToString() );
				}
			}
			else {
				b.Append( "null" );
			}
		}

		private void AppendUserId( StringBuilder b )
		{
			b.Append( userId );
			// The name is only printed, in quotes, for a non-zero ID, and a null name prints
			// nothing between the quotes.
			if ( userId != 0u ) {
				b.Append( '"' );
				b.Append( userName );
				b.Append( '"' );
			}
		}

		internal static void AppendObjectHeader( System.Text.StringBuilder b, Object3D o )
		{
			if ( o != null ) {
				b.Append( o.GetType().Name );
				b.Append( '@' );
				b.AppendFormat( "{0:X8}", o.GetHashCode() );
				b.Append( '<' );
				o.AppendUserId( b );
				b.Append( '>' );
			}
			else	{
				b.Append( "null" );
			}
		}

		/// <summary>
		/// Adds a child's UpdateAnimation result into a running minimum, skipping a null child;
		/// e.g. a current result of 50 and a child time of 20 give 20.
		/// </summary>
		internal static System.Int32 MinUpdateTime( Object3D storage, System.Int32 inputPos, System.Int32 parameter, System.Int32 currentResult )
		{
			if ( storage != null ) {
				int time = storage.UpdateAnimation( inputPos, parameter );
				if ( time < currentResult ) {
					currentResult = time;
				}
			}
			return currentResult;
		}
		#region serialized storage
		/// <summary>
		/// Holder Object for serialized animation tracks
		/// </summary>
		private sealed class TrackEntry
		{
			/// <summary>
			/// Marked as a shared resource so objects that refer to the same track in content load
			/// one shared instance.
			/// </summary>
			[ContentSerializer( SharedResource = true )]
			public AnimationTrack Track =  null;

			public TrackEntry()
			{
				this.Track = null;
			}

			public TrackEntry(AnimationTrack item)
			{
				this.Track = item;
			}
		}

		#endregion
		#region visitors
		/// <summary>
		///  Collects the visited references into an array and counts them
		/// </summary>
		private sealed class ReferenceCollector : IObject3DVisitor
		{
			private Object3D[] foundClasses;
			private System.Int32 count;

			public System.Boolean Visit( Object3D nextObject )
			{
				if ( nextObject != null ) {
					if ( this.foundClasses != null ) {
						this.foundClasses[count] = nextObject;
					}
					count++;
				}
				return true;
			}

			/// <summary>
			/// The collector is reused per thread, so count must be reset before each traversal.
			/// </summary>
			public void SetReferences( Object3D[] references )
			{
				this.foundClasses = references;
				count = 0;
			}

			public System.Int32 GetCount()
			{
				return count;
			}
		}

		/// <summary>
		///  Searches the object tree for an object with a given user ID
		/// </summary>
		private sealed class UserIdFinder : IObject3DVisitor
		{
			Object3D found;
			Int32 targetUserId;

			/// <summary>
			/// Depth-first search: a match is stored and stops the walk by returning false, and
			/// otherwise the search goes into the object's references and passes their stop signal
			/// back up.
			/// </summary>
			public System.Boolean Visit( Object3D nextObject )
			{
				if ( nextObject != null ) {
					if ( nextObject.getUserID() == targetUserId ) {
						this.found = nextObject;
						return false;
					}
					return nextObject.VisitReferences( this );
				}
				
				return true;
			}

			public void SetTargetUserId( Int32 newUserID )
			{
				targetUserId = newUserID;
				// Clears the previous result, because the finder is reused for every find on this
				// thread.
				this.found = null;
			}

			public Object3D GetFound()
			{
				return found;
			}
		}

		internal interface IObject3DVisitor
		{
			/// <summary>
			/// Returning false ends the traversal, and VisitReferences passes that false back to
			/// its caller.
			/// </summary>
			bool Visit( Object3D nextObject );
		}

		#endregion
	}  // Object3D
}
