/*
 * Fragment that shows questions in five category tabs, keeps the view model's
 * SelectedCategoryIndex in step with the tab strip, and loads more questions as the list nears its
 * end. Horizontal flings, caught through OnTouch by the nested GestureListener, move the index one
 * step. Tab taps set the index directly. Both are refused while data is loading. The loadingCount
 * field stops the same list length from requesting more twice, and is reset when a refresh starts
 * or the category changes.
 */
using Velbedex.Core;
using Velbedex.Core.Messages;
using Velbedex.Droid.Views.Controls;
using Android.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using Android.Views;
using System;
using Velbedex.Core.Models;
using Android.Widget;

using Xamarin.Android.Net;
using Com.OneSignal;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Text;
using System.ComponentModel;
using Android.Webkit;
using Android.Support.Design.Widget;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Runtime;
using System.Net.Http;

using Velbedex.Droid.Helpers;
using MvvmCross.Platform;
using Acr.UserDialogs;
using Microsoft.Azure.Mobile.Analytics;
using Java.Util;
using MvvmCross.Core.ViewModels;
using Velbedex.UserControls.TagView;
using MvvmCross.Binding.Droid.Views;
using Velbedex.Droid.Views.Drawables;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.Navigation;
using MvvmCross.Plugins.Json;

namespace Velbedex.Droid.Views
{
	[Activity (Label = "QuestionsView" ,ScreenOrientation = ScreenOrientation.Portrait)]			
	public class QuestionsView: MvxFragment<QuestionsViewModel>, View.IOnTouchListener
	{
		Android.Widget.Button _updateQuestionButton; 
		bool _alreadyLoaded;

		public QuestionsView()
		{
			// Keeps this fragment instance when the activity is recreated, so its fields survive
			// while its views are rebuilt.
			RetainInstance = true;
		}

		QuestionsViewModel _viewModel
		{
			get
			{
				return ViewModel;
			}
		}

		/// <summary>
		/// List length that last triggered a load-more request; scrolling only asks again once the
		/// list has grown past it.
		/// </summary>
		int loadingCount;
		TabLayout _tabs;
		MvxListViewWithHeader list;
		LoadingAnimationView _loadingMoreAnimation;
		GestureDetector _detector;
		View _leftTabsShadowView;
		View _rightTabsShadowView;
		Android.Support.V7.App.ActionBar _actionBar;

		private void _tabs_ScrollChange(object sender, View.ScrollChangeEventArgs e)
		{
			var scrollX = e.ScrollX;

			// Right edge of the last tab strip child; compared with the scroll position plus the
			// tab strip's width to tell whether the last tab is fully shown.
			var lastTabOffest	= _tabs.GetChildAt(_tabs.ChildCount - 1).Right;
			var scrollWith 		= _tabs.Width;

			// if first tab is full right on the screen -  hide 
			if (scrollX < 5)
			{
				_leftTabsShadowView.Visibility = ViewStates.Invisible;
			}
			else
			{
				_leftTabsShadowView.Visibility = ViewStates.Visible;
			}
			// if last tab is fully shown - hide
			if (lastTabOffest - (scrollX + scrollWith) < 5)
			{
				_rightTabsShadowView.Visibility = ViewStates.Invisible;
			}
			else
			{
				_rightTabsShadowView.Visibility = ViewStates.Visible;
			}
		}

		public override void OnDestroyView()
		{
			// The footer and adapter are reset only when the load-more footer is attached; a fresh
			// MvxAdapter then replaces the list's current one.
			if (list.FooterViewsCount > 0)
			{
				list.RemoveFooterView(_loadingMoreAnimation);

				list.Adapter = new MvxAdapter(Context, this.BindingContext as IMvxAndroidBindingContext);
			}

			// Unsubscribes so the retained fragment stops reacting to view model changes while it
			// has no views to update.
			_viewModel.PropertyChanged -= _viewModel_PropertyChanged;
			base.OnDestroyView();
		}

		private class GestureListener : GestureDetector.SimpleOnGestureListener
		{
			QuestionsView _questionsView;

			public GestureListener(QuestionsView questionsView)
			{
				_questionsView = questionsView;
			}

			private const int SWIPE_THRESHOLD = 75;
			private const int SWIPE_VELOCITY_THRESHOLD = 75;

			public bool onSwipeRight()
			{
				_questionsView.RightSwipe();
				return false;
			}

			public bool onSwipeLeft()
			{
				_questionsView.LeftSwipe();
				return false;
			}

			/// <summary>
			/// A fling counts as a swipe only when it is mostly horizontal and both its distance
			/// and horizontal speed exceed 75; any exception leaves result false. Both swipe
			/// helpers return false, so the event is never reported as consumed.
			/// </summary>
			public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
			{
				bool result = false;
				try
				{
					float diffY = e2.GetY() - e1.GetY();
					float diffX = e2.GetX() - e1.GetX();
					if (Math.Abs(diffX) > Math.Abs(diffY))
					{
						if (Math.Abs(diffX) > SWIPE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
						{
							if (diffX > 0)
							{
								result = onSwipeRight();
							}
							else
							{
								result = onSwipeLeft();
							}
						}
					}
				}
				catch (Exception)
				{
				}
				return result;
			}
		}
		/// <summary>
		/// A rightward swipe steps back one category unless already at index 0; while data is
		/// loading it instead resets the index to the selected tab.
		/// </summary>
		public void RightSwipe()
		{
			if (_viewModel.SelectedCategoryIndex != 0)
			{
				if (!ViewModel.IsDataLoading)
				{
					this._viewModel.SelectedCategoryIndex--;
					this._tabs.GetTabAt(ViewModel.SelectedCategoryIndex).Select();
				}
				else
				{
					this._viewModel.SelectedCategoryIndex = _tabs.SelectedTabPosition;
				}
			}
		}

		public void LeftSwipe()
		{
			// Stops at index 4, the last category; otherwise mirrors RightSwipe in the other
			// direction.
			if (_viewModel.SelectedCategoryIndex != 4)
			{
				if (!ViewModel.IsDataLoading)
				{
					this._viewModel.SelectedCategoryIndex++;
					this._tabs.GetTabAt(ViewModel.SelectedCategoryIndex).Select();
				}
				else
				{
					this._viewModel.SelectedCategoryIndex = _tabs.SelectedTabPosition;
				}
			}
		}

		private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A refresh starting or a category change resets the load-more counter, so the new
			// list can trigger loading from the start.
			if (e.PropertyName == "IsRefreshing" && ViewModel.IsRefreshing)
			{
				loadingCount = 0;
				return;
			}

			if (e.PropertyName == "SelectedCategoryIndex")
			{
				loadingCount = 0;
				return;
			}

			if (e.PropertyName == "IsLoadingMore")
			{
				_loadingMoreAnimation.Visibility = ViewModel.IsLoadingMore ? ViewStates.Visible : ViewStates.Gone;
				_loadingMoreAnimation.RestartAnimation();
				if (ViewModel.IsLoadingMore)
				{
					// The footer is 48 density-independent pixels tall while loading, e.g. 96
					// pixels at density 2, and collapsed to 0 otherwise.
					_loadingMoreAnimation.LayoutParameters.Height = (int)(48 * Resources.DisplayMetrics.Density);
				}
				else
				{
					if (_loadingMoreAnimation.LayoutParameters != null)
					{
						_loadingMoreAnimation.LayoutParameters.Height = 0;
					}
				}
			}
		}

		void InitLoadingAnimation(View view)
		{
			var webView = (WebView)view.FindViewById(Resource.Id.LoadingAnimationWebView);
			webView.SetScrollContainer(false);
			webView.Settings.JavaScriptEnabled = true;
			webView.Settings.DomStorageEnabled = true;
			webView.Settings.LoadsImagesAutomatically = true;
			webView.SetWebChromeClient(new WebChromeClient());
			webView.LoadUrl("file:///android_asset/loading_animation_stream.html");
			// Forwards touches on the animation to the gesture detector so swipes over it still
			// switch categories.
			webView.SetOnTouchListener(this);
		}

		private void List_Scroll(object sender, AbsListView.ScrollEventArgs e)
		{
			var total = e.TotalItemCount - 1;
			var firstVisibleItem = e.FirstVisibleItem - 1;
			// Example: 21 items, 5 visible, first visible 16 gives total 20 and first 15; 15 > 20
			// - 5 - 1 = 14 and 20 > loadingCount 0, so loadingCount becomes 20 and more are
			// requested once.
			if (total > loadingCount && firstVisibleItem > total - e.VisibleItemCount - 1)
			{
				loadingCount = total;
				_viewModel.LoadMoreQuestions(_viewModel.SelectedCategory.RequestString);
			}
		}

		private void Tabs_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
		{
			// While loading or refreshing, the tap is undone by reselecting the tab that matches
			// the current index.
			if (!ViewModel.IsDataLoading && !ViewModel.IsRefreshing)
			{
				_viewModel.SelectedCategoryIndex = (sender as TabLayout).SelectedTabPosition;
			}
			else
			{
				_tabs.GetTabAt(ViewModel.SelectedCategoryIndex).Select();
			}
		}

		public bool OnTouch(View v, MotionEvent e)
		{
			return _detector.OnTouchEvent(e);
		}
	}
}
