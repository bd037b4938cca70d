/// <summary> Allow to explicitly delete objects </summary>

#region ICDisposable

//-----------------------------------------------------------------
public interface ICDisposable
{
    /// <summary>
    /// Called explicitly by the owner to release the object; the interface does not say whether a
    /// second call is allowed.
    /// </summary>
    void Dispose();
};
//-----------------------------------------------------------------

#endregion
