/*
 * Owns one reference to a resource from the application's resource manager and gives it back on
 * Release or Dispose. Create swaps in the resource named by an id, and the copy constructor and
 * CopyFrom take their own reference by name. Equality compares the underlying resource objects,
 * not the wrappers.
 */
using com.zenmetor.shared;

public class SmartRes
{
    protected CResource res;

    public SmartRes()
    {
        res = null;
    }

    //-----------------------------------------------------------------------
    public SmartRes(string res_id)
    {
        res = null;

        Create(res_id);
    }

    //-----------------------------------------------------------------------
    public SmartRes(ref SmartRes b)
    {
        res = null;

        // An empty source leaves this wrapper empty instead of creating from a null id.
        if(b.res != null)
        {
            Create(b.GetResourceId());
        }
    }

    //-----------------------------------------------------------------------
    public virtual void Dispose()
    {
        Release();
    }

    //-----------------------------------------------------------------------
    public virtual void Release()
    {
        if (res != null)
        {
            CApp.GetResourceManager().ReleaseResource(ref res);
            res = null;
        }
    }

    //-----------------------------------------------------------------------
    public string GetResourceId()
    {
        if (res == null)
            return null;

        return res.GetName();
    }

    //-----------------------------------------------------------------------
    public bool IsFromResourceId(string res_id)
    {
        if (res != null)
        {
			CResource pRes;
			// Looks the id up and compares object references, so true means this wrapper holds the
			// same resource the manager returns for res_id.
			CApp.GetResourceManager().GetResource(res_id, out pRes );
            return res == pRes;
        }

        return false;
    }

    //-----------------------------------------------------------------------
    public virtual bool Create(string res_id)
    {
        // A null id changes nothing and only reports whether a resource is already held.
        if (res_id != null)
        {
            // The old resource is kept until the new one has been created and is released
            // afterwards. A created resource with no data is dropped at once, so Create returns
            // false and the wrapper ends up empty.
            CResource cResource = res;

           	CApp.GetResourceManager().CreateResource(res_id, out res);
            if(res != null && res.GetData() == null)
            {
				CApp.GetResourceManager().ReleaseResource(ref res);
                res = null;
            }
            if(cResource != null)
            {
				CApp.GetResourceManager().ReleaseResource( ref cResource );
            }
        }

        return IsValid();
    }

    //-----------------------------------------------------------------------
    public virtual bool IsValid()
    {
        return (res != null);
    }

    //-----------------------------------------------------------------------
    public static bool operator ==(SmartRes a, SmartRes b)
    {
        if ((object)a == null && (object)b == null)
            return true;
        if ((object)a == null || (object)b == null)
            return false;

        // Two empty wrappers are equal and an empty one never equals a full one. Two full ones are
        // equal only when they share the same resource object.
        if (a.res != null && b.res != null)
        {
            if (a.res != b.res)
                return false;
            else
                return true;
        }
        else if (a.res != null || b.res != null)
            return false;

        return true;
    }

    //-----------------------------------------------------------------------
    public static bool operator !=(SmartRes a, SmartRes b)
    {
        return !(a == b);
    }

    //-----------------------------------------------------------------------
    public SmartRes CopyFrom(SmartRes b)
    {
        // Does nothing when both already hold the same resource. Otherwise the current one is
        // released and, if the source holds a resource, a new reference is created by its name.
        if (res == null || b.res == null || res != b.res)
        {
            Release();

            if (b.res != null)
            {
              	CApp.GetResourceManager().CreateResource(b.res.GetName(), out res);
            }
        }
        return this;
    }

    //-----------------------------------------------------------------------
    public CResource Res()
    {
        return res;
    }
}
