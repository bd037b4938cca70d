/*
 * Picks event ids at random by weight. Each added event carries an integer weight, and
 * GetRandomEventId draws against the running sum of all weights. The Get, Set and Shift methods
 * read or move weight between ids between draws. Every lookup scans the list in insertion order
 * and acts on the first entry with a matching id.
 */
using com.zenmetor.shared;

public class CRandEventGen
{
    public CRandEventGen()
    {
    }

    public void AddEvent(int eventId, int prob)
    {
        SEvent sEvent = new SEvent();
        sEvent.id = eventId;
        sEvent.prob = prob;
        m_events.AddElement(sEvent);
    }

    public int GetEventProb(int eventId)
    {
        for (int i = 0; i < m_events.Size(); i++)
        {
            if (m_events[i].id == eventId)
            {
                return m_events[i].prob;
            }
        }
        GlobalFunctions.CHECK(false, "Wrong eventId");
        return 0;
    }

    public void SetEventProb(int eventId, int prob)
    {
        for (int i = 0; i < m_events.Size(); i++)
        {
            if (m_events[i].id == eventId)
            {
                m_events[i].prob = prob;
                return;
            }
        }
        GlobalFunctions.ASSERT(false, "Wrong eventId");
    }

    public void ShiftEventProb(int fromEventId, int toEventId, int prob)
    {
        int value = 0;
        for (int i = 0; i < m_events.Size(); i++)
        {
            if (m_events[i].id == fromEventId)
            {
                // Moves at most the source's current weight: with a source weight of 5 and prob 8,
                // only 5 moves and the source ends at 0. When both ids exist, the total weight
                // stays the same.
                value = MathLib.Min(m_events[i].prob, prob);
                m_events[i].prob -= value;
                break;
            }
        }
        for (int i = 0; i < m_events.Size(); i++)
        {
            if (m_events[i].id == toEventId)
            {
                m_events[i].prob += value;
                return;
            }
        }
    }

    public int GetRandomEventId()
    {
        CVector<int> cVector = new CVector<int>();
        int num = 0;
        int i;
        for (i = 0; i < m_events.Size(); i++)
        {
            num += m_events[i].prob;
            cVector.AddElement(num);
        }
        // The list holds cumulative sums, so weights 10, 30, 60 give 10, 40, 100, and the draw
        // asks GetRandRange for 0 to total-1. A draw of 25 first falls below 40, which returns the
        // second id.
        int randRange = CRandGen.GetInstance().GetRandRange(0, (long)(cVector.LastElement() - 1));
        for (i = 0; i < m_events.Size(); i++)
        {
            if (randRange < cVector[i])
            {
                return m_events[i].id;
            }
        }
        GlobalFunctions.CHECK(false, "Something wrong with GetRandomEventId");
        return 0;
    }

    private CVector<SEvent> m_events = new CVector<SEvent>();

    private class SEvent
    {
        public SEvent()
        {
        }

        public int id;

        public int prob;
    }
}
