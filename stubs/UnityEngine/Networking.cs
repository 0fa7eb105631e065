// Stands in for the Unity engine's web requests (UnityEngine.Networking): the request is sent for
// real through System.Net.Http.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient client = new HttpClient();
        private readonly string url;
        private readonly string method;

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public Result result { get; private set; }
        public string error { get; private set; }

        /// <summary>
        /// Returns a plain AsyncOperation, where Unity returns its subclass
        /// UnityWebRequestAsyncOperation.
        /// </summary>
        public AsyncOperation SendWebRequest()
        {
            AsyncOperation operation = new AsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url));
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    error = response.IsSuccessStatusCode ? null : $"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}";
                }
                catch (Exception exception)
                {
                    result = Result.ConnectionError;
                    error = exception.Message;
                }
                operation.done = true;
            });
            return operation;
        }

        // Nothing native is held here to release.
        public void Dispose()
        {
        }
    }
}
