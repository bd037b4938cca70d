// wrapper for .NET CLR value types which simpilifies implementation of complex value types like arrays and lists

using com.zenmetor.shared;


/// <summary>
/// Array node of the object map. parent is used by CObjectMap.endArray to return to the enclosing
/// container.
/// </summary>
public class CObjectMapArray : CObjectMapValue
{
    public CObjectMapValue              parent;
    CVector<CObjectMapValue>    m_array = new CVector<CObjectMapValue>();
    
    public CObjectMapArray()
    {
        parent = null;
    }

    
    // from CObjectMapValue class - overloaded functions
    override public void Dispose()
    {
        for(int i=m_array.Size()-1;i>=0;i--)
        {
        }
    }   // END Dispose()
    override public CObjectMapValue clone()
    {
        CObjectMapArray pClone = new CObjectMapArray();
        // Deep copy: each element is cloned. The clone gets no parent because it is detached from
        // the tree.
        for(int i=0;i<m_array.Size();i++)
        {
            pClone.m_array.AddElement(m_array.ElementAt(i).clone()) ;
        }
        pClone.parent = null;
        return pClone;
    }   // END clone()
    override public CObjectMapValue.CObjectMapType getType()
    {
        return CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY ;
    }   // END getType()

    public void addElement(CObjectMapValue value)
    {
        m_array.AddElement(value);
    }   // END addElement()
    public void insertElementAt(CObjectMapValue value, int index)
    {
        m_array.InsertElementAt(value, index);
    }   // END insertElementAt()
    public CObjectMapValue getElementAt(int index)
    {
        return m_array.ElementAt(index);
    }   // END getElementAt()
    public int getLength()
    {
        return m_array.Size();
    }   // END getLength()
    
}   // END CObjectMapArray
