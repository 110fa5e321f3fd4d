/*
 * Lets MvvmCross setup load the Json plugin through its PluginLoader.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Json;

namespace Velbedex.Droid.Bootstrap {
    public class JsonPluginBootstrap : MvxPluginBootstrapAction<PluginLoader> {
    }
}
