/*
 * Keeps a single user record locally. Saving deletes any existing row and then inserts the user
 * serialized as JSON, and reading deserializes the first row back.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugins.Sqlite;
using Newtonsoft.Json;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Enums;
using Velbedex.Core.Models;
using Velbedex.Core.Models.Common;
using Velbedex.Core.Repositories.Common;

namespace Velbedex.Core.Repositories
{
    class UserRepository : BaseRepository, IUserRepository
    {
        public UserRepository(IMvxSqliteConnectionFactory factory) : base(factory)
        {
        }

        public async Task CreateOrUpdateUserAsunc(UserModel user)
        {
            // Deletes every row only when one exists, so the table holds just the newly inserted
            // user after each save.
            var isCreated = await Connection.Table<UserStorageModel>()
                                            .FirstOrDefaultAsync() != null;
            if (isCreated)
            {
                await Connection.QueryAsync<UserStorageModel>(string
                                   .Format("delete from {0}", typeof(UserStorageModel)
                                   .Name));
            }
            // A new LocalId is generated on every save, so the id does not persist across updates;
            // the sync status is marked synchronized with the current UTC time.
            var storageModel = new UserStorageModel
            {
                LocalId = Guid.NewGuid().ToString(),
                LastSyncDateTimeUtc = DateTime.UtcNow,
                SyncStatus = SyncStatusEnum.Synchronized,
                JsonContent = JsonConvert.SerializeObject(user)
            };
            await Connection.InsertAsync(storageModel);
        }

        public async Task<UserModel> GetUserAsunc()
        {
            var record = await Connection.Table<UserStorageModel>()
                                         .FirstOrDefaultAsync();
            // An empty table yields a new, empty UserModel rather than null, so callers get an
            // object either way.
            return record != null
                ? JsonConvert.DeserializeObject<UserModel>(record.JsonContent)
                : new UserModel();
        }
    }
}
