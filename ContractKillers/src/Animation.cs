/*
 * Stores timed string events alongside an abstract interface for keyframe tracks that concrete
 * animations implement. Events live in two parallel vectors, one of times and one of values, and
 * every method that adds or removes an entry keeps them aligned by index. An event index therefore
 * addresses both getEventTime and getEventValue. Subclasses supply interpolation by track and
 * time, track counts, target channels, names and durations.
 */
using com.zenmetor.shared;

#region CModelAnimation
public abstract class Animation : ICDisposable
{
	private CVector<float> eventTime= new CVector<float>();//	timeMS of meet the event
	private CVector<string>	eventValue= new CVector<string>();//	value of the event


    public Animation()
    {
    }

    //  ICDisposable implementation
    public virtual void Dispose()
	{
		eventValue.RemoveAllElements();
	}

	public int getEventsCount()								{ return eventTime.Size();				}
	public float getEventTime(int eventIndex)				{ return eventTime.ElementAt(eventIndex);			}
	public string getEventValue(int eventIndex)			{ return eventValue.ElementAt(eventIndex);			}
	/// <summary>
	/// Removes at the same index from both vectors so each time stays paired with its value.
	/// </summary>
	public void removeEvent(int eventIndex)					
	{ 
        eventTime.RemoveElementAt(eventIndex);
        eventValue.RemoveElementAt(eventIndex);
	}

	/// <summary>
	/// Clears both vectors, then copies the first eventsCount entries of time and value; both
	/// inputs must hold at least that many elements.
	/// </summary>
	public void setEvents(ref CVector<float> time, ref CVector<string> value, int eventsCount)
	{
		eventTime.RemoveAllElements();
		eventValue.RemoveAllElements();
		eventTime.EnsureCapacity(eventsCount);
		eventValue.EnsureCapacity(eventsCount);

		for (int i=0; i<eventsCount; ++i)
		{
			eventTime.AddElement(time.ElementAt(i));
            string strValue = value.ElementAt(i);
			eventValue.AddElement(strValue);
		}
	}

	public void addEvent(float time, ref string value)
	{
		// The slot comes from the first stored time not greater than the new one: an equal time
		// inserts before it, a smaller one after it, and with no match the event goes to the
		// front. Example: times [50, 100], adding 70 stops at 50 and inserts at index 1.
		int index = 0;
		int elemNum = eventTime.Size();
		for (int i=0; i<elemNum; ++i)
		{
			float t = eventTime.ElementAt(i);
			if (time >= t)
			{
				if (time == t)
					index = i;
				else
					index = i + 1;

				break;
			}// if
		}// for

		eventTime.InsertElementAt(time, index);
        string strValue = value;
		eventValue.InsertElementAt(strValue, index);
	}

    public abstract void getInterpolatedQuaternion(int trackIndex, int time, ref QuaternionFixed quat);
	public abstract void getInterpolatedVector(int trackIndex, int time, ref int[] retVal);
	public abstract int	getInterpolatedValue(int trackIndex, int time);
	public abstract int getTracksCount();
	public abstract int getTrackTargetChannelIndex(int trackIndex);
	protected abstract int getDuration(int trackIndex);
    public abstract string getName();
    public abstract float getDuration();
};
#endregion //CModelAnimation
