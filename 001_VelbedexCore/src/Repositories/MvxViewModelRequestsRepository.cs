/*
 * Saves and restores MvvmCross view model requests in SQLite as JSON, with one row per view model
 * type short name. CreateOrUpdateViewModelRequestAsync replaces the stored request for a type.
 * GetViewModelRequestAsync reads it back by that same name and returns null when no row matches.
 * Both methods use the Connection supplied by BaseRepository from the injected connection factory.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Sqlite;
using Newtonsoft.Json;
using SQLite;
using Velbedex.Core.Models.Common;
using Velbedex.Core.Repositories.Common;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velbedex.Core.Repositories
{
    public class MvxViewModelRequestsRepository : BaseRepository, IMvxViewModelRequestsRepository
    {
        public MvxViewModelRequestsRepository(IMvxSqliteConnectionFactory factory) 
            : base(factory)
        {
        }

        /// <summary>
        /// Replaces rather than updates: it finds an existing row for the request's
        /// ViewModelType.Name, deletes it, then inserts a fresh row with a new LocalId and the
        /// current UTC time.
        /// </summary>
        public async Task CreateOrUpdateViewModelRequestAsync(MvxViewModelRequest viewModelRequest)
        {
            MvxViewModelRequestStorageModel viewModelRequestStorageModel = await Connection
                                                                                    .Table<MvxViewModelRequestStorageModel>()
                                                                                    .Where(r => r.ViewModelTypeName == viewModelRequest.ViewModelType.Name)
                                                                                    .FirstOrDefaultAsync();
            // Only the first matching row is removed, so any other rows with the same type name
            // stay in the table.
            if (viewModelRequestStorageModel != null)
            {
                // The raw delete statement takes its table name from the model class name and
                // binds LocalId through the ? parameter.
                await Connection.QueryAsync<MvxViewModelRequestStorageModel>(String.Format("delete from {0} where LocalId = ?", typeof(MvxViewModelRequestStorageModel).Name), viewModelRequestStorageModel.LocalId);
            }

            MvxViewModelRequestStorageModel newViewModelRequestStorageModel = new MvxViewModelRequestStorageModel
            {
                LocalId = Guid.NewGuid().ToString(),
                LastSyncDateTimeUtc = DateTime.UtcNow,
                ViewModelTypeName = viewModelRequest.ViewModelType.Name,
                JsonContent = JsonConvert.SerializeObject(viewModelRequest)
            };
            
            await Connection.InsertAsync(newViewModelRequestStorageModel);
        }

        /// <summary>
        /// typeName must be the unqualified Type.Name used when saving, for example "MainViewModel"
        /// and not a namespace-qualified name.
        /// </summary>
        public async Task<MvxViewModelRequest> GetViewModelRequestAsync(string typeName)
        {
            MvxViewModelRequestStorageModel viewModelRequestStorageModel = await Connection
                                                                              .Table<MvxViewModelRequestStorageModel>()
                                                                              .Where(r => r.ViewModelTypeName == typeName)
                                                                              .FirstOrDefaultAsync();
            if (viewModelRequestStorageModel != null)
            {
                return JsonConvert.DeserializeObject<MvxViewModelRequest>(viewModelRequestStorageModel.JsonContent);
            }

            // No saved request for this type name.
            return null;
        }
    }
}
