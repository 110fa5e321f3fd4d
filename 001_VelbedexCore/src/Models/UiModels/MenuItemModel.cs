using System.Windows.Input;

namespace Velbedex.Core.Models.UiModels
{
    /// <summary>
    /// A row of a pop-up menu.
    /// </summary>
    public class MenuItemModel
    {
        public string Text { get; set; }

        public string IconName { get; set; }

        public ICommand Command { get; set; }
    }
}
