/*
 * Wraps calls to a JSON REST API. Authenticate posts a password grant to oauth/token and reads the
 * token into an Auth. CallService sends a GET, POST or PUT with a bearer token and deserializes
 * the reply into GenericResponse<T>.Data. On a 401 it signs in again with the stored UserAccount
 * credentials, writes the new token back to UserAccount.AccessToken, and retries once. Failures do
 * not throw out of either method: Authenticate returns an empty Auth and CallService returns
 * IsSuccess false with a message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Welriza.PRINETRA.Entities.Models;
using Welriza.PRINETRA.Entities.Response;
using Newtonsoft.Json;

namespace Welriza.PRINETRA.Business.Helpers
{
    public class ServiceCaller
    {
        public static Auth Authenticate(string username, string password)
        {
            // Returned unchanged on any failure, so callers can tell that sign-in failed by an
            // empty access_token, as CallService checks.
            var auth = new Auth();
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    // URLs are built as API_URL + method, so apiURL must end with a slash.
                    string urlAddress = Constants.API_URL;
                    string method = "oauth/token";
                    client.BaseAddress = new Uri(urlAddress);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // Username and password are percent-escaped so that an & or = inside them
                    // cannot split the form fields; a null becomes an empty value.
                    var content = new StringContent($"username={Uri.EscapeDataString(username ?? string.Empty)}&password={Uri.EscapeDataString(password ?? string.Empty)}&grant_type=password", Encoding.UTF8, "application/Json");
                    
                    byte[] byteArray = Encoding.UTF8.GetBytes("<client-id>:<client-secret>");
                    // The Basic header carries the fixed client credential pair, Base64 encoded,
                    // alongside the user's password grant in the body.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                    
                    // The request uses the full absolute URL, so BaseAddress plays no part in
                    // resolving it.
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, urlAddress + method);
                    httpRequestMessage.Content = content;
                    // The form body needs the urlencoded content type; this replaces the JSON type
                    // set when the content was created.
                    httpRequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    // Blocking on .Result is why callers wrap these methods in Task.Run.
                    HttpResponseMessage response = client.SendAsync(httpRequestMessage).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        byte[] contentRead = response.Content.ReadAsByteArrayAsync().Result;
                        string resultContent = Encoding.UTF8.GetString(contentRead, 0, contentRead.Length);
                        auth = JsonConvert.DeserializeObject<Auth>(resultContent);
                    }
                    else
                    {
                        // Thrown only to reach the catch below, which returns the empty Auth, so
                        // no error ever leaves this method.
                        throw new Exception(response.StatusCode.ToString() + response.Content);
                    }
                }
                catch (Exception)
                {
                    return auth;
                }
            }
            return auth;
        }
        public static GenericResponse<T> CallService<T>(string service, object postContent, HttpMethod method, string accessToken, bool isRetry = false)
        {
            var response = new GenericResponse<T>();
            // A new client is created for each call and disposed when the using block ends,
            // including on the early retry return.
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    string urlAddress = Constants.API_URL;
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    client.BaseAddress = new Uri(urlAddress);
                    HttpResponseMessage httpResponse = null;
                    HttpRequestMessage requestMessage = null;
                    // Only GET, POST and PUT are handled; any other method falls to
                    // NotSupportedException, which the catch turns into an error response.
                    switch (method.ToString().ToLower())
                    {
                        case "get":
                            // GET sends no body, so postContent is ignored on this path.
                            httpResponse = client.GetAsync(urlAddress + service).Result;
                            break;
                        case "post":
                            requestMessage = new HttpRequestMessage(method, urlAddress + service);
                            requestMessage.Content = new StringContent(JsonConvert.SerializeObject(postContent), Encoding.UTF8, "application/json");
                            // Replacing the header drops the charset=utf-8 parameter that
                            // StringContent added, although the body is still UTF-8 encoded.
                            requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                            httpResponse = client.SendAsync(requestMessage).Result;
                            break;
                        case "put":
                            requestMessage = new HttpRequestMessage(method, urlAddress + service);
                            requestMessage.Content = new StringContent(JsonConvert.SerializeObject(postContent), Encoding.UTF8, "application/json");
                            requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                            // PUT sends only the content built above through PutAsync, and
                            // requestMessage itself is never sent.
                            httpResponse = client.PutAsync(urlAddress + service, requestMessage.Content).Result;
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    // httpResponse is assigned on every branch that does not throw, so it is set
                    // by the time this check runs.
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        byte[] contentRead = httpResponse.Content.ReadAsByteArrayAsync().Result;
                        string resultContent = Encoding.UTF8.GetString(contentRead, 0, contentRead.Length);
                        response.Data = JsonConvert.DeserializeObject<T>(resultContent);
                    }
                    else if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        //access token har gått ut, har automatisk inlogg
                        var auth = isRetry ? new Auth() : Authenticate(UserAccount.Username, UserAccount.Password);
                        // Trace: a first call gets a 401, so isRetry is false and Authenticate
                        // runs. If it returns a token, the call repeats with isRetry true. If that
                        // repeat also gets a 401, an empty Auth is used, so there is no second
                        // sign-in and the user sees the sign-in-again message. This allows at most
                        // one sign-in and one retry per call.
                        if (!String.IsNullOrEmpty(auth.access_token))
                        {
                            // The token is stored in the shared UserAccount, so later manager
                            // calls that pass UserAccount.AccessToken use it.
                            UserAccount.AccessToken = auth.access_token;
                            // The retry uses the new token, not the accessToken argument, which
                            // may be stale; a 401 to the retry asks the user to sign in again.
                            return CallService<T>(service, postContent, method, UserAccount.AccessToken, true);
                        }
                        // IsSuccess is set false on every failure path here; success relies on the
                        // GenericResponse default.
                        response.IsSuccess = false;
                        response.ErrorMessage = "Logga in igen!";
                    }
                    else
                    {
                        response.IsSuccess = false;
                        // Any other non-success status, such as 404 or 500, gets this general
                        // retry message instead of the server's body.
                        response.ErrorMessage = "Ett fel har uppstått. Var vänlig testa igen!";
                    }
                }
                catch (Exception ex)
                {
                    response.IsSuccess = false;
                    // The message can come from a transport error, a JSON deserialization error or
                    // the NotSupportedException for other methods.
                    response.ErrorMessage = ex.Message;
                }
                return response;
            }
        }
    }
}
