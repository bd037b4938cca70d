/*
 * Holds the context of one profile server request: the profile manager, a response handler and the
 * requested collection types, and passes the server's reply on to the handler when the request
 * completes.
 */
using com.zenmetor.shared;

//////////////////////////////////////////////////////////////////////////
//  Class: ProfileManagerFunctor
//////////////////////////////////////////////////////////////////////////

public class ProfileManagerFunctor : CNGSServerRequestFunctor
{
  //////////////////////////////////////////////////////////////////////////
  //  Private Variables
  //////////////////////////////////////////////////////////////////////////

  CProfileManager                   m_pProfileManager;
  ProfileManagerFunctor.Handler  m_pResponseHandler;
  public CVector<int> collectionTypes = new CVector<int>();
  //////////////////////////////////////////////////////////////////////////
  //  Public Methods
  //////////////////////////////////////////////////////////////////////////

  public ProfileManagerFunctor(CProfileManager pProfileManager, ProfileManagerFunctor.Handler pResponseHandler, CVector<int> collectionTypes_in)
  {
    m_pProfileManager   = pProfileManager;
    m_pResponseHandler  = pResponseHandler;
    // The types are copied into the functor's own vector, so later changes to the caller's vector
    // do not alter what the handler sees.
    for (int i = 0; i < collectionTypes_in.Size();i++ )
    { 
      collectionTypes.Add(collectionTypes_in.Get(i));
    }
  }

  public override void Dispose()
  {

  }

  public override void requestCompleteCallback(CObjectMap pResponse)
  {
    if (m_pResponseHandler != null)
    {
      // The functor passes itself along so the handler can read collectionTypes for this request;
      // with no handler the reply is dropped.
      m_pResponseHandler(pResponse, this);
    }
  }

  public delegate void Handler(CObjectMap map, ProfileManagerFunctor functor);
}
