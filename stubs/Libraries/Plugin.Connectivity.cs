// Stand-in for Plugin.Connectivity (not served by the registry): the device's network state,
// which the host switches off and on.
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public class Connectivity : IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; set; } = new Connectivity();
    }
}
