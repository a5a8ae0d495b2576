using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

using System.Threading;

namespace BrilaVan.Utils
{
    /// <summary>
    /// JSON over HTTP using Json.NET. Network failures are rethrown as NotConnectedException.
    /// </summary>
    public class RestWebService
    {
        /// <summary>
        /// timeout is in seconds. Each call gets a new client, which GetDataAsync disposes.
        /// </summary>
        public static HttpClient GetHttpClient(int timeout = 20)
        {
            // Create the http client handling gzipping by default.
            var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(timeout) };

            return httpClient;
        }

        public static bool IsOnline => true;

        /// <summary>
        /// Plain GET with no body.
        /// </summary>
        public static async Task<T> GetDataAsync<T>(Uri uri)
        {
            return await GetDataAsync<T>(uri, HttpMethod.Get, null);
        }

        public static async Task<T> GetDataAsync<T>(Uri uri, HttpMethod httpMethod, object content)
        {
            try
            {
                using (var httpClient = GetHttpClient())
                {
                    var request = new HttpRequestMessage { RequestUri = uri, Method = httpMethod };

                    // Send the content if sending a POST or PUT.
                    if (content != null)
                    {
                        var json = JsonConvert.SerializeObject(content);

                        // Web service uses UTF8 encoding. The json.net client (NewtonSoft.JSON) already does utf8 conversion so we don't need bother to do any in http content.  
                        var encodedContent = new StringContent(json, Encoding.UTF8, "application/json");
                        request.Content = encodedContent;
                        
                        Debug.WriteLine($"Request: {json}");
                    }

                    // ConfigureAwait(false) lets the rest of this method continue off the caller's
                    // context.
                    using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        Debug.WriteLine($"Response code for {request.RequestUri} :  {response.StatusCode}");

                        if (response.IsSuccessStatusCode)
                        {
                            try
                            {
                                var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                Debug.WriteLine(responseString);
                                // A parse error is logged and rethrown, then the final catch below
                                // swallows it, so bad JSON reaches the caller as default(T).
                                return JsonConvert.DeserializeObject<T>(responseString);
                            }
                            catch (Exception exception)
                            {
                                var msg = "Error deserialising, object type: " + typeof(T) + " , exception: " + exception.Message;
                                if (exception.InnerException != null)
                                {
                                    msg += " , inner exception: " + exception.InnerException.Message;
                                }

                                Debug.WriteLine(msg);
                                throw;
                            }
                        }
                        else
                        {
                            Debug.WriteLine("Error code: " + response.StatusCode.ToString());

                            // For 500 and 403 the body is logged and default(T) is returned. Any
                            // other status throws, and the final catch swallows that too, so every
                            // non-success status ends as default(T).
                            if (response.StatusCode != HttpStatusCode.InternalServerError)
                            {
                                if (response.StatusCode == HttpStatusCode.Forbidden) // (403 error code)
                                {
                                    // This error at the moment is returned only if we log error in production (code hecked in SeverCaller) when we don't want to log on production user app.
                                    Debug.WriteLine("403 Error code to " + request.RequestUri);
                                }
                                else
                                {
                                    Debug.WriteLine("HTTP Error " + response.StatusCode.ToString());
                                    throw new Exception("HTTP Error " + response.StatusCode);
                                }
                            }

                            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            Debug.WriteLine("HTTP error: " + responseString);
                            return default(T);
                        }
                    }
                }
            }
            catch (WebException e)
            {
                // With a response the WebException is logged and rethrown as-is. Without one it
                // becomes NotConnectedException.
                if (e.Response != null)
                {
                    using (var err = (HttpWebResponse)e.Response)
                    {
                        Debug.WriteLine($"The server returned '{err.StatusDescription}' with the status code '{err.StatusCode} ({(int)err.StatusCode:d})'.");
                        Debug.WriteLine(e.Message);
                    }
                }
                else
                {
                    Debug.WriteLine($"Empty response: {e.Message}");
                    throw new NotConnectedException(e);
                }
                throw;
            }
            catch (HttpRequestException e)
            {
                // No fallback to http: a request that fails over https, e.g. "The SSL connection could not be established", is not sent again in plain text.
                Debug.WriteLine($"HttpRequestException: {e.Message}");
                throw new NotConnectedException(e);
            }
            catch (OperationCanceledException e)
            {
                // This exception can be due to HttpClient timeout (no network or poor network too.)
                if (e.CancellationToken.IsCancellationRequested)
                {
                    // A web request can also be cancelled by the user pressing a "Cancel" button.
                    Debug.WriteLine($"OperationCanceledException: {e.Message}");
                }
                else
                {
                    {
                        // HttpClient Timeout because of no response from webservice or poor network connection. 
                        Debug.WriteLine($"OperationCanceledException - HttpClient Timeout: {e.Message}");
                    }
                }
                // HttpClient timeouts arrive as TaskCanceledException, a subclass of
                // OperationCanceledException. Both branches rethrow as NotConnectedException.
                throw new NotConnectedException(e);
            }
            catch (Exception e)
            {
                // Any other exception, including those thrown inside this try, is logged only.
                // Callers must expect null for reference types.
                Debug.WriteLine($"Exception: {e.Message}");
            }
            return default(T);
        }
    }

    /// <summary>
    /// Keeps only the wrapped exception's message. The original exception is not kept as
    /// InnerException.
    /// </summary>
    public class NotConnectedException : Exception
    {
        public NotConnectedException()
        {
        }

        public NotConnectedException(Exception e) : base(e.Message)
        {
        }
    }
}
