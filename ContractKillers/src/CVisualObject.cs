using com.zenmetor.m3g;

//-----------------------
public class CVisualObject
{
    private Object3D m_model;
	private int m_refCount;
	//------------------
	public CVisualObject()
	{
		m_model = null;
		m_refCount = 0;
	}
	//------------------
	public virtual void Dispose()
	{
		// Every copy handed out must be released before disposal.
		GlobalFunctions.ASSERT( 0 == m_refCount , "One of resource hasn't been deleted.");
		
		if (m_model != null)
		{
			m_model = null;	// The model will be autodeleted with scene.
		}
	}

	//------------------
	public Group GetModelCopy(string resID, string pDummy )
	{
		// The model loads on the first request; later calls reuse it and ignore their arguments.
		if (m_model == null)
		{
			LoadModelImpl( ref resID, ref pDummy );
			if (m_model == null)
				return null;
		}
		
		// The count goes up only when the model is available.
		m_refCount++;
		
		// make a deep copy
        return SwerveHelper.FullObjectDuplicate( (Group) m_model.duplicate(), 0 );
	}

	public void ReleaseModelCopy()
	{
		GlobalFunctions.ASSERT( m_refCount > 0 , "You try to release resource than doesn't exist yet");

		m_refCount--;

		// When the count returns to zero the source is dropped, so the next request loads it
		// again.
		if (m_refCount == 0)
		{
			m_model = null; // it will be autocleared with scene
		}
	}
	//------------------
	private void LoadModelImpl(ref string resID , ref string pDummy)
	{
		GlobalFunctions.ASSERT(m_model == null, "Repeated loading on model");
		
        Object3D m3gObject = App.LoadObject3D(resID);

		if ( !GlobalFunctions.CHECK( m3gObject != null , "Can't load peron's model m3g-file") )
			return;

		// find dummy object for bind ..
        m_model = m3gObject.find(DGHelper.getSwerveID(pDummy));
		GlobalFunctions.CHECK( m_model != null , "Can't find person's dummy object to operate with it" );
	}
}
