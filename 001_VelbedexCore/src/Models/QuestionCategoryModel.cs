/*
 * Selectable category entry. The name and the selection raise property-changed notifications
 * through SetProperty so that bound views refresh, while RequestString is a plain property that
 * raises none.
 */
using MvvmCross.Core.ViewModels;

namespace Velbedex.Core.Models
{
    public class QuestionCategoryModel : MvxNotifyPropertyChanged
    {
        private string _categoryName;
        private bool _isSelected;
        public string CategoryName
        {
            get => _categoryName;
            set => SetProperty(ref _categoryName, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string RequestString { get; set; }
    }
}
