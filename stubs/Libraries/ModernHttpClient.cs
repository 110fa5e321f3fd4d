// Stand-in for ModernHttpClient (not served by the registry): the platform's native handler is
// an ordinary HttpClientHandler here.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
