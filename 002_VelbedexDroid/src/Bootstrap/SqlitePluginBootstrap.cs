/*
 * Lets MvvmCross setup load the Sqlite plugin through its PluginLoader.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Sqlite;

namespace Velbedex.Droid.Bootstrap {
    public class SqlitePluginBootstrap : MvxPluginBootstrapAction<PluginLoader> {
    }
}
