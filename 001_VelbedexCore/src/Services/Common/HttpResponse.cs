/*
 * Holds an HTTP call's outcome: a success flag, error text and status code.
 */
using System.Net;

namespace Velbedex.Core.Services.Common
{
    public class HttpResponse
    {
        public bool IsSuccessful { get; set; }

        public string ErrorMessage { get; set; }

        public HttpStatusCode StatusCode { get; set; }
    }
}
