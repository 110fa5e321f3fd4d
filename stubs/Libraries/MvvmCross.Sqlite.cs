// Stand-in for the MvvmCross SQLite plugin (not served by the registry), over the served
// sqlite-net-pcl: connections open a file in the data folder that the host names.
using System.IO;
using SQLite;

namespace MvvmCross.Plugins.Sqlite
{
    public class SqLiteConfig
    {
        public SqLiteConfig(string databaseName, bool storeDateTimeAsTicks = true)
        {
            DatabaseName = databaseName;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;
        }

        public string DatabaseName { get; }

        public bool StoreDateTimeAsTicks { get; }
    }

    public interface IMvxSqliteConnectionFactory
    {
        SQLiteAsyncConnection GetAsyncConnection(SqLiteConfig config);
    }

    public class MvxSqliteConnectionFactory : IMvxSqliteConnectionFactory
    {
        private readonly string _dataFolder;

        public MvxSqliteConnectionFactory(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public SQLiteAsyncConnection GetAsyncConnection(SqLiteConfig config)
        {
            return new SQLiteAsyncConnection(Path.Combine(_dataFolder, config.DatabaseName), config.StoreDateTimeAsTicks);
        }
    }
}
