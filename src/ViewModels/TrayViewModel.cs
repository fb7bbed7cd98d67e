namespace Keybinder.ViewModels
{
    using System.Windows;

    using Keybinder.Commands;
    using Keybinder.Models;

    /// <summary>
    /// Tray view model.
    /// </summary>
    public class TrayViewModel : BasicSetManagementViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrayViewModel"/> class.
        /// </summary>
        public TrayViewModel()
        {
        }
    }
}
