/*
 * Declares a tabbed page contract with three titles, two title-update flags and an index-change
 * event; implementers must also raise property-change notifications.
 */
using System.ComponentModel;

namespace Velbedex.Core.Contracts.ViewModels
{
    /// <summary>
    /// Handlers receive the sender and the new integer tab index.
    /// </summary>
    public delegate void IndexChangedEventHandler(object sender, int newValue);

    public interface ITabedPage : INotifyPropertyChanged
    {
        string FirstTitle { get; set; }
        string SecondTitle { get; set; }
        string ThirdTitle { get; set; }
        bool IsFirstTitleUpdated { get; set; }
        bool IsSecondTitleUpdated { get; set; }
        event IndexChangedEventHandler SelectedTabIndexChanged;
    }
}
