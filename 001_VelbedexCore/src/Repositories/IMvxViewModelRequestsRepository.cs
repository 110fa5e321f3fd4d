/*
 * Stores MvvmCross view model requests and reads one back using a type name string as the key.
 */
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;

namespace Velbedex.Core.Repositories
{
	public interface IMvxViewModelRequestsRepository
	{
		Task CreateOrUpdateViewModelRequestAsync(MvxViewModelRequest viewModelRequest);

		Task<MvxViewModelRequest> GetViewModelRequestAsync(string typeName);
	}
}
