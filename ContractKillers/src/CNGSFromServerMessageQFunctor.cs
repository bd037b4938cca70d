/*
 * Carries one server reply back to the message queue. The functor keeps the queue, a handler
 * delegate and an optional cookie. When the request completes, it calls the handler with the
 * response and with itself, so the handler can read the cookie. With no handler set, the response
 * is ignored.
 */
using com.zenmetor.shared;

    public class CNGSFromServerMessageQFunctor : CNGSServerRequestFunctor
    {
        private CNGSFromServerMessageQ m_pMessageQ;
        private ResponseHandler m_pResponseHandler;
        private object m_pCookie;

        public delegate void ResponseHandler(CObjectMap objectMap, CNGSFromServerMessageQFunctor fromServerMessageQFunctor);
        public CNGSFromServerMessageQFunctor(CNGSFromServerMessageQ pMessageQ, ResponseHandler pResponseHandler = null, object pCookie = null)
        {
            m_pMessageQ = pMessageQ;
            m_pResponseHandler = pResponseHandler;
            m_pCookie = pCookie;

        }

        public override void Dispose()
        {
        }

        public override void requestCompleteCallback(CObjectMap pResponse)
        {
            if(m_pResponseHandler != null)
            {
                m_pResponseHandler(pResponse, this);
            }

        }

        public object GetCookie()
        {
            return m_pCookie;
        }
    }
