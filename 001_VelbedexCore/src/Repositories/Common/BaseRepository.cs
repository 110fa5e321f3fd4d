/*
 * Base for the SQLite repositories. Each instance opens an async connection to the local database
 * file, and the first successful construction in the process creates the storage tables, blocking
 * until they exist.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Plugins.Sqlite;
using SQLite;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Models.Common;


namespace Velbedex.Core.Repositories.Common
{
    public abstract class BaseRepository
    {
        /// <summary>
        /// Static, so table creation runs once per process across all repository types. It is set
        /// only after creation succeeds, so a failed attempt is retried by the next constructor.
        /// </summary>
        private static bool _isInitilized;

        protected BaseRepository(IMvxSqliteConnectionFactory factory)
        {
            var config = new SqLiteConfig("velbedexdb.db3", true);
            Connection = factory.GetAsyncConnection(config);

            if (_isInitilized)
            {
                return;
            }

            // Runs on the thread pool and is waited on, so the constructor stays synchronous yet
            // returns only after the tables exist. A failure in CreateTables comes out of Wait as
            // an AggregateException.
            var task = Task.Run(async () => { await CreateTables(); });
            task.Wait();
            if (task.IsFaulted)
            {
                throw task.Exception;
            }

            _isInitilized = true;
        }

        protected SQLiteAsyncConnection Connection { get; }

        private async Task CreateTables()
        {
            try
            {
                await Connection.CreateTableAsync<UserStorageModel>();
                await Connection.CreateTableAsync<QuestionsStorageModel>();
                await Connection.CreateTableAsync<SolutionsStorageModel>();
                await Connection.CreateTableAsync<CommentsStorageModel>();
                await Connection.CreateTableAsync<MvxViewModelRequestStorageModel>();
            }
            catch (Exception ex)
            {
                // Logs the failure before rethrowing, so it is recorded even though the
                // constructor also throws.
                Mvx.Resolve<ILoggerService>()
                    .LogException(ex, "BaseRepository - Create Tables Exception");
                throw;
            }
        }
    }
}
