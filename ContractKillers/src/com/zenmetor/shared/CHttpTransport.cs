using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace com.zenmetor.shared
{
    /// <summary>
    /// One HTTP request at a time over HttpClient. Send starts the request and returns at once;
    /// the caller polls HandleUpdate and GetStatus every frame until the status is done, then reads
    /// the response (GetError is 0 for a 2xx answer, else the HTTP status, or -1 when no answer
    /// came), and ClearResponse/Cancel make the transport idle again.
    /// </summary>
    public class CHttpTransport
    {
        private static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler()) { Timeout = Timeout.InfiniteTimeSpan };

        protected EIoStatus m_status;
        protected Task<HttpResponseMessage> m_request;
        protected CancellationTokenSource m_cancel;
        protected byte[] m_response;
        protected int m_responseCode;
        protected int m_error;

        public CHttpTransport()
        {
            m_status = EIoStatus.IO_STATUS_IDLE;
        }

        /// <summary>
        /// Starts sending dataLen bytes of data to url with the given method. Returns 0 when the
        /// request started, 1 when the URL is not an absolute http address or a request is in flight.
        /// </summary>
        public int Send(SwpDeviceInfo deviceInfo, string url, byte[] data, uint dataLen, bool notify, string dataFile, string contentType, string method)
        {
            Uri uri;
            if (m_status == EIoStatus.IO_STATUS_BUSY || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return 1;
            }
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), uri);
            if (data != null)
            {
                request.Content = new ByteArrayContent(data, 0, (int)dataLen);
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            }
            m_cancel = new CancellationTokenSource();
            m_cancel.CancelAfter((int)deviceInfo.timeoutMS);
            m_response = null;
            m_responseCode = 0;
            m_error = 0;
            m_status = EIoStatus.IO_STATUS_BUSY;
            m_request = SendAsync(request, m_cancel.Token);
            return 0;
        }

        /// <summary>
        /// Starts a GET of url.
        /// </summary>
        public int Get(SwpDeviceInfo deviceInfo, string url, bool notify)
        {
            return Send(deviceInfo, url, null, 0, notify, null, null, "GET");
        }

        private static async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            HttpResponseMessage response = await s_client.SendAsync(request, token).ConfigureAwait(false);
            await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Takes the answer once the request has finished.
        /// </summary>
        public void HandleUpdate(int timeElapsedMS)
        {
            if (m_status != EIoStatus.IO_STATUS_BUSY || !m_request.IsCompleted)
            {
                return;
            }
            if (m_request.Status == TaskStatus.RanToCompletion)
            {
                HttpResponseMessage response = m_request.Result;
                m_responseCode = (int)response.StatusCode;
                m_response = response.Content.ReadAsByteArrayAsync().Result;
                m_error = response.IsSuccessStatusCode ? 0 : m_responseCode;
                response.Dispose();
            }
            else
            {
                m_error = -1;
            }
            m_request = null;
            m_status = EIoStatus.IO_STATUS_DONE;
        }

        public EIoStatus GetStatus(out int responseCode)
        {
            responseCode = m_responseCode;
            return m_status;
        }

        /// <summary>
        /// The HTTP status of the answer (e.g. 304 for not modified), 0 before one came.
        /// </summary>
        public int GetResponseCode()
        {
            return m_responseCode;
        }

        public int GetError()
        {
            return m_error;
        }

        public uint GetResponseLen()
        {
            return m_response == null ? 0u : (uint)m_response.Length;
        }

        public byte[] GetResponsePtr()
        {
            return m_response;
        }

        public void ClearResponse()
        {
            m_response = null;
            m_responseCode = 0;
            m_error = 0;
        }

        /// <summary>
        /// Drops a request in flight and makes the transport idle.
        /// </summary>
        public void Cancel()
        {
            if (m_status == EIoStatus.IO_STATUS_BUSY)
            {
                m_cancel.Cancel();
                m_request = null;
            }
            m_status = EIoStatus.IO_STATUS_IDLE;
        }
    }
}
