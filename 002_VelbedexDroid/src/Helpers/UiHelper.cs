/*
 * Static Android UI helpers: hiding the soft keyboard, building a view model from a stored
 * request, and sizing a ListView to fit all its rows.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Velbedex.Core.Repositories;

namespace Velbedex.Droid.Helpers {
    public class UiHelper {
        public static void HideKeyboard(Activity activity) {
            // Nothing happens without an activity or a focused view, since hiding needs the
            // focused view's window token.
            if (activity == null)
                return;
            InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            View currentFocusedView = activity.CurrentFocus;
            if (currentFocusedView == null)
                return;
            imm.HideSoftInputFromWindow(currentFocusedView.WindowToken, HideSoftInputFlags.None);
        }

        public static IMvxViewModel CreateViewModelFromStoreRequest(string typeName) {
            MvxViewModelRequest viewModelRequest = null;

            // The repository call runs on the thread pool and Wait blocks the caller until the
            // request has been read.
            Task.Run(async () => {
                viewModelRequest = await Mvx.Resolve<IMvxViewModelRequestsRepository>().GetViewModelRequestAsync(typeName);
            }).Wait();

            if (viewModelRequest != null) {
                // Loaded with no saved state; a missing stored request yields null instead.
                return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(viewModelRequest, null);
            } else {
                return null;
            }
        }

        public static void SetListViewHeightBasedOnChildren(ListView listView) {
            var adapter = listView.Adapter;
            if (adapter == null)
                return;

            int totalHeight = listView.PaddingTop + listView.PaddingBottom;
            for (int i = 0; i < listView.Count; i++) {
                var listItem = listView.Adapter.GetView(i, null, listView);
                if(listItem is ViewGroup) {
                    listItem.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                }
                // Measure(0, 0) passes unspecified specs, so each row reports its natural size.
                listItem.Measure(0, 0);

                totalHeight += listItem.MeasuredHeight;
            }

            // For example, three rows of 40, 50 and 60 pixels, padding of 8 at top and bottom and
            // a divider of 2 give 16 + 150 + 4 = 170.
            listView.LayoutParameters.Height = totalHeight + (listView.DividerHeight * (listView.Count - 1));
        }
    }
}
