/*
 * Wraps HttpClient calls to a JSON REST back end for derived services, turning each call into an
 * HttpResponse or HttpResponse<T> result so that most errors come back as data instead of
 * escaping. Every request method builds its own client through CreateHttpClient, which reads the
 * current bearer token from the settings manager. The typed methods pass the reply to
 * HandleResponse, which deserialises it. A 401 seen by HandleResponse becomes an
 * UnauthorizedAccessException, which most callers catch once: they run RefreshToken and repeat the
 * request with a fresh client carrying the new token. RefreshToken posts through
 * PostFormUrlEncodedAsync without the auth header, writes the new token and expiry back to
 * settings, and may register the device.
 */
using Acr.Settings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.ViewModels;
using ModernHttpClient;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Velbedex.Core.Models;
using System.Collections.Generic;
using System.Linq;

namespace Velbedex.Core.Services.Common
{
    /// <summary>
    /// Derived services see only the protected request methods; token refresh, client creation and
    /// response mapping stay private to this class.
    /// </summary>
    internal abstract class HttpBaseService
    {
        #region Constants
        private const string AUTH_HEADER = "Authorization";
        /// <summary>
        /// Filled with the stored token, so a token abc gives the header value Bearer abc.
        /// </summary>
        private const string AUTH_HEADER_BEARER_FORMAT = "Bearer {0}";
        #endregion

        #region Private fields
        /// <summary>
        /// Holds the base URL, client id, tokens and device-registration flag. RefreshToken writes
        /// the new token and expiry back here, so clients created later pick them up.
        /// </summary>
        private readonly ISettingsManager _settings; 
        #endregion

        public HttpBaseService(ISettingsManager settings)
        {
            _settings = settings;
        }


        #region Private methods
        /// <summary>
        /// The token is read when the client is built, so a client made before a refresh keeps the
        /// old token. That is why every retry path calls its own method again: the call builds a
        /// new client carrying the refreshed token. The handler comes from ModernHttpClient.
        /// </summary>
        private HttpClient CreateHttpClient(bool useAuthHeader)
        {
            var httpClient = new HttpClient(new NativeMessageHandler());

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (useAuthHeader)
            {
                httpClient.DefaultRequestHeaders.Add(AUTH_HEADER, string.Format(AUTH_HEADER_BEARER_FORMAT, _settings.Token));
            }

            return httpClient;
        }

        /// <summary>
        /// Exchanges the stored refresh token for a new access token at the auth/oauth2/token
        /// endpoint under ShortBaseUrl, using a form-encoded refresh_token grant.
        /// </summary>
        private async Task RefreshToken()
        {
            Uri uri = new Uri(string.Format("{0}auth/oauth2/token", _settings.ShortBaseUrl));
            var payload = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("refresh_token", _settings.RefreshToken),
                new KeyValuePair<string, string>("client_id", _settings.ClientId),
                new KeyValuePair<string, string>("grant_type", "refresh_token")
            };
            // Passing false sends no bearer header. PostFormUrlEncodedAsync has no retry path, so
            // a rejected refresh cannot set off another refresh.
            var responce = await PostFormUrlEncodedAsync<AuthorisationModel>(uri, payload, false);

            if (responce.IsSuccessful)
            {
                _settings.Token = responce.Data.AccessToken;
                // The expiry is stored as the string form of a UTC time; for example, ExpiresIn of
                // 3600 gives a time one hour after now.
                _settings.TokenExpiresHard = DateTime.UtcNow.AddSeconds(responce.Data.ExpiresIn).ToString();               
                // Device registration runs only after a new token has been obtained, and only
                // while settings say the device is not yet registered.
                if (!_settings.DeviceRegistered)
                {
                    await Mvx.Resolve<IOauthDeviceRegistrationService>().RegisterDevice();
                }
            }
            else
            {
                // The app navigates back to a cleared history only when the device is online;
                // offline, the failure is only thrown.
                if (CrossConnectivity.Current.IsConnected)
                {
                    Mvx.Resolve<IMvxViewDispatcher>().ChangePresentation(new ClearHistoryPresentationHint());
                }
                // This is thrown from inside a caller's catch clause, so the sibling catch
                // (Exception) there never sees it. It reaches the code that called the request
                // method as an exception, not as a failed result.
                throw new Exception(responce.ErrorMessage);
            }
        }
        #endregion

        #region HTTP
        /// <summary>
        /// Returns the deserialised body on a 2xx status and a failed result with the reason phrase
        /// on any other status except 401. When sending or parsing throws, it returns a failed
        /// result with the exception message.
        /// </summary>
        protected async Task<HttpResponse<T>> GetAsync<T>(Uri url, bool useAuthHeader = true, bool retryUnauthorized = true)
            where T : new()
        {
            using (var httpClient = CreateHttpClient(useAuthHeader))
            {
                try
                {
                    var response = await httpClient.GetAsync(url);
                    return await HandleResponse<T>(response);
                }
                catch (UnauthorizedAccessException) when (retryUnauthorized)
                {
                    // The retry forces the auth header on, even if the first attempt went without
                    // it. It runs once: a 401 on the retry comes back as a failed result.
                    await RefreshToken();
                    return await GetAsync<T>(url, true, false);
                }
                catch (Exception ex)
                {
                    return new HttpResponse<T>()
                    {
                        IsSuccessful = false,
                        ErrorMessage = ex.Message
                    };
                }
            }
        }

        protected async Task<HttpResponse<T>> PostAsync<T>(Uri url, object payload, bool useAuthHeader = true, bool retryUnauthorized = true)
            where T : new()
        {
            using (var httpClient = CreateHttpClient(useAuthHeader))
            {
                try
                {
                    StringContent content = null;
                    if (payload != null)
                    {
                        // A null payload sends the POST with no body; otherwise the object is sent
                        // as JSON.
                        content = new StringContent(JsonConvert.SerializeObject(payload));
                        content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    }

                    var response = await httpClient.PostAsync(url, content);
                    return await HandleResponse<T>(response);
                }
                catch (UnauthorizedAccessException) when (retryUnauthorized)
                {
                    await RefreshToken();
                    // The second attempt always sends the auth header and passes false, so a
                    // repeated 401 falls through to the general catch below and becomes a failed
                    // result.
                    return await PostAsync<T>(url, payload, true, false);
                }
                catch (Exception ex)
                {
                    return new HttpResponse<T>()
                    {
                        IsSuccessful = false,
                        ErrorMessage = ex.Message
                    };
                }
            }
        }

        /// <summary>
        /// Uploads one file as a multipart form part named file, using the file's FullName as its
        /// file name, and maps the reply through HandleResponse.
        /// </summary>
        protected async Task<HttpResponse<T>> PostFilesAsync<T>(Uri url, FileDataModel file, bool useAuthHeader = true, bool retryUnauthorized = true)
            where T : new()
        {
            using (var httpClient = CreateHttpClient(useAuthHeader))
            {
                try
                {
                    var filesToSend = new MultipartFormDataContent();

                    var stream = file.GetFileStream();
                    // A missing stream becomes a failed result with this message through the catch
                    // below, and no request is sent.
                    if (stream == null)
                        throw new Exception("One of selected file is not avaliable!");
                    filesToSend.Add(new StreamContent(stream), "file", file.FullName);

                    // The part just added is the only one, so FirstOrDefault selects it. Its
                    // Content-Disposition loses its last parameter before the upload.
                    var header = filesToSend.FirstOrDefault().Headers.ContentDisposition;
                    header.Parameters.Remove(header.Parameters.LastOrDefault());
                    filesToSend.FirstOrDefault().Headers.ContentDisposition = header;

                    var response = await httpClient.PostAsync(url, filesToSend);
                    // The stream is closed once the send has returned. The retry path calls
                    // GetFileStream again for its own attempt.
                    file.CloseStream();
                    return await HandleResponse<T>(response);
                }
                catch (UnauthorizedAccessException) when (retryUnauthorized)
                {
                    await RefreshToken();
                    return await PostFilesAsync<T>(url, file, true, false);
                }
                catch (Exception ex)
                {
                    return new HttpResponse<T>()
                    {
                        IsSuccessful = false,
                        ErrorMessage = ex.Message
                    };
                }
            }
        }

        /// <summary>
        /// Streams a GET response into a file named fileName through the resolved IStreamService
        /// and returns that service's FilePath as Data.
        /// </summary>
        protected async Task<HttpResponse<string>> DownloadFileAsync(Uri url, string fileName, bool useAuthHeader = true, bool retryUnauthorized = true)
        {
            using (var httpClient = CreateHttpClient(useAuthHeader))
            {
                try
                {
                    var strm = Mvx.Resolve<IStreamService>();

                    var request = new HttpRequestMessage(HttpMethod.Get, url);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
                    // ResponseHeadersRead lets the status be checked before the body is read. The
                    // body is then copied stream to stream instead of being read into a string.
                    HttpResponseMessage message = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

                    if (message.IsSuccessStatusCode)
                    {
                        using (var contentStream = await message.Content.ReadAsStreamAsync())
                        {
                            var writeStream = strm.GetWriteFileStream(fileName);
                            await contentStream.CopyToAsync(writeStream);
                            strm.Close();
                        }
                    }
                    // On a non-success status nothing is written and IsSuccessful is false with
                    // the reason phrase. Data is still set from the stream service's FilePath in
                    // every case.
                    return new HttpResponse<string>()
                    {
                        IsSuccessful = message.IsSuccessStatusCode,
                        ErrorMessage = message.ReasonPhrase,
                        Data = strm.FilePath
                    };
                }
                catch (UnauthorizedAccessException) when (retryUnauthorized)
                {
                    await RefreshToken();
                    return await DownloadFileAsync(url, fileName, true, false);
                }
                catch (Exception ex)
                {
                    return new HttpResponse<string>()
                    {
                        IsSuccessful = false,
                        ErrorMessage = ex.Message
                    };
                }
            }
        }

        /// <summary>
        /// Used by RefreshToken. Unlike the other request methods it never refreshes on a 401.
        /// </summary>
        protected async Task<HttpResponse<T>> PostFormUrlEncodedAsync<T>(Uri url, IEnumerable<KeyValuePair<string, string>> payload, bool useAuthHeader = true)
            where T : new()
        {
            using (var httpClient = CreateHttpClient(useAuthHeader))
            {
                try
                {
                    FormUrlEncodedContent content = null;
                    if (payload != null)
                    {
                        content = new FormUrlEncodedContent(payload);
                        content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded");
                    }

                    var response = await httpClient.PostAsync(url, content);
                    return await HandleResponse<T>(response);
                }
                catch (UnauthorizedAccessException)
                {
                    // A 401 here clears the navigation history and returns a failure with no error
                    // message, instead of throwing.
                    Mvx.Resolve<IMvxViewDispatcher>().ChangePresentation(new ClearHistoryPresentationHint());
                    return new HttpResponse<T>()
                    {
                        IsSuccessful = false
                    };
                }
                catch (Exception ex)
                {
                    return new HttpResponse<T>()
                    {
                        IsSuccessful = false,
                        ErrorMessage = ex.Message
                    };
                }
            }
        }

        /// <summary>
        /// Does not deserialise a body. It reports whether the status was 2xx, the status code, and
        /// a message taken from an error JSON body when one parses.
        /// </summary>
        protected async Task<HttpResponse> PostWithoutDataAsync(Uri url, object payload, bool useAuthHeader = true, bool retryUnauthorized = true)
        {
            using (var httpClient = CreateHttpClient(useAuthHeader))
            {
                try
                {
                    StringContent content = null;
                    if (payload != null)
                    {
                        content = new StringContent(JsonConvert.SerializeObject(payload));
                        content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    }

                    var resultOfAction = await httpClient.PostAsync(url, content);
                    // This runs for successful replies too. A 2xx reply whose body does not parse
                    // as ErrorApiModel gets the reason phrase as its message.
                    var message = await TryToGetErrorMessageFromResult(resultOfAction);
                    return new HttpResponse()
                    {
                        IsSuccessful = resultOfAction.IsSuccessStatusCode,
                        ErrorMessage = message,
                        StatusCode = resultOfAction.StatusCode
                    };
                }
                catch (UnauthorizedAccessException) when (retryUnauthorized)
                {
                    await RefreshToken();
                    return await PostWithoutDataAsync(url, payload, true, false);
                }
                catch (Exception ex)
                {
                    return new HttpResponse()
                    {
                        IsSuccessful = false,
                        ErrorMessage = ex.Message
                    };
                }
            }
        }

        /// <summary>
        /// Reading and parsing failures all fall back to the reason phrase. These include a null
        /// Content (awaiting the null task throws), a body that is not JSON, and JSON without an
        /// error object.
        /// </summary>
        private async Task<string> TryToGetErrorMessageFromResult(HttpResponseMessage resultOfAction)
        {
            try
            {
                var error = await resultOfAction.Content?.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<ErrorApiModel>(error).Error.Message;
            }
            catch
            {
                return resultOfAction.ReasonPhrase;
            }
        }

        /// <summary>
        /// Clears the Accept headers so the request carries none, and reports only whether the
        /// status was 2xx.
        /// </summary>
        protected async Task<HttpResponse> DeleteWithoutDataAsync(Uri url, bool useAuthHeader = true, bool retryUnauthorized = true)
        {
            HttpClient httpClient = null;

            httpClient = CreateHttpClient(useAuthHeader);            

            httpClient.DefaultRequestHeaders.Accept.Clear();
            try
            {
                var result = await httpClient.DeleteAsync(url);
                return new HttpResponse() { IsSuccessful = result.IsSuccessStatusCode };
            }
            catch (UnauthorizedAccessException) when (retryUnauthorized)
            {
                await RefreshToken();
                // The retry keeps the caller's useAuthHeader, unlike GetAsync and the POST
                // methods, which force it to true.
                return await DeleteWithoutDataAsync(url, useAuthHeader, false);
            }
            catch (Exception ex)
            {
                return new HttpResponse()
                {
                    IsSuccessful = false,
                    ErrorMessage = ex.Message
                };
            }            
        }

        /// <summary>
        /// The payload is always serialised, so a null payload sends the JSON text null instead of
        /// an empty body.
        /// </summary>
        protected async Task<HttpResponse<T>> PutAsync<T>(Uri uri, object payload, bool useAuthHeader = true, bool retryUnauthorized = true)
            where T : new()
        {
            HttpClient httpClient = null;

            httpClient = CreateHttpClient(useAuthHeader);            

            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(payload));
                content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");

                var response = await httpClient.PutAsync(uri, content);
                return await HandleResponse<T>(response);
            }
            catch (UnauthorizedAccessException) when (retryUnauthorized)
            {
                await RefreshToken();
                return await PutAsync<T>(uri, payload, useAuthHeader, false);
            }
            catch (Exception ex)
            {
                return new HttpResponse<T>()
                {
                    IsSuccessful = false,
                    ErrorMessage = ex.Message
                };
            }            
        }

        /// <summary>
        /// Sends an empty string body with no Accept header, and reports only whether the status
        /// was 2xx.
        /// </summary>
        protected async Task<HttpResponse> PutWithoutDataAsync(Uri uri, bool useAuthHeader = true, bool retryUnauthorized = true)
        {
            HttpClient httpClient = null;

            httpClient = CreateHttpClient(useAuthHeader);                     

            httpClient.DefaultRequestHeaders.Accept.Clear();
            try
            {
                var result = await httpClient.PutAsync(uri, new StringContent(string.Empty));
                return new HttpResponse() { IsSuccessful = result.IsSuccessStatusCode };
            }
            catch (UnauthorizedAccessException) when (retryUnauthorized)
            {
                await RefreshToken();
                return await PutWithoutDataAsync(uri, useAuthHeader, false);
            }
            catch (Exception ex)
            {
                return new HttpResponse()
                {
                    IsSuccessful = false,
                    ErrorMessage = ex.Message
                };
            }            
        }

        /// <summary>
        /// Has no retry. A 401 raised by HandleResponse lands in the catch below and becomes a
        /// failed result carrying the exception's message.
        /// </summary>
        protected async Task<HttpResponse<T>> PutWithoutDataAsync<T>(Uri uri, bool useAuthHeader = true)
            where T : new()
        {
            HttpClient httpClient = null;
            httpClient = CreateHttpClient(useAuthHeader);

            httpClient.DefaultRequestHeaders.Accept.Clear();
            try
            {
                var result = await httpClient.PutAsync(uri, new StringContent(string.Empty));
                return await HandleResponse<T>(result);
            }
            catch (Exception ex)
            {
                return new HttpResponse<T>()
                {
                    IsSuccessful = false,
                    ErrorMessage = ex.Message
                };
            }            
        }
        
        /// <summary>
        /// Maps a reply to a result in three cases. A 2xx status deserialises the body into T. A
        /// 401 throws UnauthorizedAccessException for the caller's refresh-and-retry catch. Any
        /// other status, such as 404, returns a failure carrying the reason phrase.
        /// </summary>
        private async Task<HttpResponse<T>> HandleResponse<T>(HttpResponseMessage response)
            where T : new()
        {
            if (response.IsSuccessStatusCode)
            {
                // The content is disposed once its string has been read. The returned result keeps
                // only the deserialised object.
                using (HttpContent responceContent = response.Content)
                {
                    var strRes = await responceContent.ReadAsStringAsync();
                    return new HttpResponse<T>()
                    {
                        IsSuccessful = true,
                        Data = JsonConvert.DeserializeObject<T>(strRes)
                    };
                }
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException();
            }
            else
            {
                return new HttpResponse<T>()
                {
                    IsSuccessful = false,
                    ErrorMessage = response.ReasonPhrase
                };
            }
        }
        #endregion
    }

    /// <summary>
    /// Adds the deserialised payload to the base result, whose IsSuccessful, ErrorMessage and
    /// StatusCode are set by the methods above. Data stays at default(T) whenever a call fails.
    /// </summary>
    public class HttpResponse<T> : HttpResponse
    {
        public T Data { get; set; }
    }
}
