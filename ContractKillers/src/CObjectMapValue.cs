/// <summary>
/// Tagged value hierarchy for an object map. Each concrete subclass wraps one kind of value: a
/// bool, an unsigned 64-bit integer, a wide string, or nothing. Each one reports its kind through
/// getType, so callers can switch on the enum and downcast to reach the typed get and set. clone
/// builds a new instance of the same subclass holding the current value, so a container can
/// duplicate entries without knowing their concrete type.
/// </summary>
abstract public class CObjectMapValue
{
    /// <summary>
    /// Kind tag returned by getType; callers compare against it before downcasting to a concrete
    /// value class.
    /// </summary>
    public enum CObjectMapType
    {
        COM_TYPE_OBJECT,
        COM_TYPE_ARRAY,
        COM_TYPE_BOOL,
        COM_TYPE_INT,
        COM_TYPE_STRING,
        COM_TYPE_NULL
    }

    abstract public CObjectMapValue clone();
    abstract public CObjectMapType getType();

    public virtual void Dispose()
    {
    }
}

// class for handling booleans
public class CObjectMapBool : CObjectMapValue
{
    public CObjectMapBool()
    {
        m_value = false;
    }

    public CObjectMapBool(CObjectMapBool src)
    {
        m_value = src.m_value;
    }

    public CObjectMapBool(bool src)
    {
        m_value = src;
    }

    override public CObjectMapValue clone()
    {
        CObjectMapValue v = new CObjectMapBool(m_value);
        return v;
    }

    override public CObjectMapType getType()
    {
        return CObjectMapType.COM_TYPE_BOOL;
    }

    public bool get()
    {
        return m_value;
    }

    public void set(bool val)
    {
        m_value = val;
    }

    private bool m_value;
};//class CObjectMapBool

// class for handling ints
public class CObjectMapInt : CObjectMapValue
{
    public CObjectMapInt()
    {
        m_value = 0;
    }

    public CObjectMapInt(CObjectMapInt src)
    {
        m_value = src.m_value;
    }

    public CObjectMapInt(ulong src)
    {
        m_value = src;
    }

    public CObjectMapInt(uint src)
    {
        m_value = src;
    }

    /// <summary>
    /// Signed inputs keep their two's-complement bits, so in an unchecked context -1 is stored as
    /// 18446744073709551615 and get returns that value, not -1.
    /// </summary>
    public CObjectMapInt(long src)
    {
        m_value = (ulong)src;
    }

    public CObjectMapInt(int src)
    {
        m_value = (ulong)src;
    }

    override public CObjectMapValue clone()
    {
        CObjectMapValue v = new CObjectMapInt(m_value);
        return v;
    }

    override public CObjectMapType getType()
    {
        return CObjectMapType.COM_TYPE_INT;
    }

    public ulong get()
    {
        return m_value;
    }

    public void set(ulong val)
    {
        m_value = val;
    }

    /// <summary>
    /// Property form of get and set, reading and writing the same field.
    /// </summary>
    public ulong Value
    {
        get { return m_value; }
        set { m_value = value; }
    }

    private ulong m_value;
};//class CObjectMapInt

// class for handling strings
public class CObjectMapString : CObjectMapValue
{
    public CObjectMapString()
    {
        m_value = (com.zenmetor.shared.CStrWChar)"";
    }

    public CObjectMapString(CObjectMapString src)
    {
        m_value = src.m_value;
    }

    public CObjectMapString(com.zenmetor.shared.CStrWChar src)
    {
        m_value = src;
    }

    override public CObjectMapValue clone()
    {
        CObjectMapValue v = new CObjectMapString(m_value);
        return v;
    }

    override public CObjectMapType getType()
    {
        return CObjectMapType.COM_TYPE_STRING;
    }

    public com.zenmetor.shared.CStrWChar get()
    {
        return m_value;
    }

    public void set(com.zenmetor.shared.CStrWChar val)
    {
        m_value = val;
    }

    /// <summary>
    /// The initializer runs before any constructor body, and every constructor above then assigns
    /// its own value over it.
    /// </summary>
    private com.zenmetor.shared.CStrWChar m_value = new com.zenmetor.shared.CStrWChar();
};//class CObjectMapString

// class for handling nulls
public class CObjectMapNull : CObjectMapValue
{
    /// <summary>
    /// Carries no data, so a clone is just a fresh instance; the kind is conveyed only by getType.
    /// </summary>
    override public CObjectMapValue clone()
    {
        CObjectMapValue v = new CObjectMapNull();
        return v;
    }

    override public CObjectMapType getType()
    {
        return CObjectMapType.COM_TYPE_NULL;
    }
};//class CObjectMapNULL
