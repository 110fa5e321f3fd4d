/*
 * Binds a view model implementing ITabedPage to a TabLayout and writes its titles into the tabs.
 * Each new value moves the PropertyChanged subscription to that view model, then copies the first
 * two titles, the third when a third tab exists, and, for a ContentIndicatorTabLayout, the two
 * updated flags. Later changes to those properties repeat the same copy through
 * Vm_PropertyChanged, and Dispose drops the subscription.
 */
using System;
using System.ComponentModel;
using Android.Support.Design.Widget;
using MvvmCross.Binding.Bindings.Target;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Droid.Views.Controls;

namespace Velbedex.Droid.Bindings {
    class SegmentTitleTargetBinding : MvxConvertingTargetBinding {
        /// <summary>
        /// Taken from the constructor's target; every tab write goes through this field rather than
        /// the target passed to SetValueImpl.
        /// </summary>
        TabLayout segmentTitle;
        /// <summary>
        /// The view model currently subscribed to, kept so it can be unsubscribed on rebinding and
        /// on disposal.
        /// </summary>
        ITabedPage _viewModel;

        public override Type TargetType {
            get {
                return typeof(TabLayout);
            }
        }

        public SegmentTitleTargetBinding(object target) : base(target) {
            segmentTitle = target as TabLayout;
        }

        protected override void SetValueImpl(object target, object value) {
            var tabLayout = (TabLayout)target;

            var vm = value as ITabedPage;

            // The previously bound view model is unsubscribed, so only the current one drives the
            // tabs. A null value leaves the titles unchanged.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= Vm_PropertyChanged;
            _viewModel = vm;
            if (vm == null)
                return;
            vm.PropertyChanged += Vm_PropertyChanged;

            // The layout is expected to already hold at least two tabs when a value arrives.
            segmentTitle.GetTabAt(0).SetText(vm.FirstTitle);
            segmentTitle.GetTabAt(1).SetText(vm.SecondTitle);

            if(segmentTitle is ContentIndicatorTabLayout) {
                var contentIndicatorTabLayout = segmentTitle as ContentIndicatorTabLayout;
                contentIndicatorTabLayout.FirstTabUpdated = vm.IsFirstTitleUpdated;
                contentIndicatorTabLayout.SecondTabUpdated = vm.IsSecondTitleUpdated;
            }

            if (segmentTitle.TabCount > 2) {
                segmentTitle.GetTabAt(2).SetText(vm.ThirdTitle);
            }
        }

        void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var vm = sender as ITabedPage;

            // Property names are matched as strings, so renaming any of these five view model
            // properties stops live updates to the tabs.
            if (e.PropertyName == "FirstTitle" || e.PropertyName == "SecondTitle" || e.PropertyName == "ThirdTitle" || e.PropertyName == "IsFirstTitleUpdated" || e.PropertyName == "IsSecondTitleUpdated") {
                segmentTitle.GetTabAt(0).SetText(vm.FirstTitle);
                segmentTitle.GetTabAt(1).SetText(vm.SecondTitle);

                if (segmentTitle is ContentIndicatorTabLayout) {
                    var contentIndicatorTabLayout = segmentTitle as ContentIndicatorTabLayout;
                    contentIndicatorTabLayout.FirstTabUpdated = vm.IsFirstTitleUpdated;
                    contentIndicatorTabLayout.SecondTabUpdated = vm.IsSecondTitleUpdated;
                }

                if (segmentTitle.TabCount > 2) {
                    segmentTitle.GetTabAt(2).SetText(vm.ThirdTitle);
                }
            }
        }

        protected override void Dispose(bool isDisposing) {
            if (isDisposing && _viewModel != null) {
                _viewModel.PropertyChanged -= Vm_PropertyChanged;
            }
            base.Dispose(isDisposing);
        }
    }
}
