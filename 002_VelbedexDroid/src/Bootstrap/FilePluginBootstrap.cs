/*
 * Lets MvvmCross setup load the File plugin through its PluginLoader.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.File;

namespace Velbedex.Droid.Bootstrap {
    public class FilePluginBootstrap : MvxPluginBootstrapAction<PluginLoader> {
    }
}
