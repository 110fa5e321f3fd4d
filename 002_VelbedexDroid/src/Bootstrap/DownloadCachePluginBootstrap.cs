/*
 * Lets MvvmCross setup load the DownloadCache plugin through its PluginLoader.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.DownloadCache;

namespace Velbedex.Droid.Bootstrap {
    public class DownloadCachePluginBootstrap : MvxPluginBootstrapAction<PluginLoader> {
    }
}
