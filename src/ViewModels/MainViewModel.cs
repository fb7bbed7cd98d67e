namespace Keybinder.ViewModels
{
    using System.Windows.Input;

    using Keybinder.Commands;
    using Keybinder.Models;
    using Keybinder.Views;

    internal class MainViewModel : BasicSetManagementViewModel
    {
        #region Public Properties

        /// <summary>
        /// Gets the edit set command.
        /// </summary>
        /// <value>
        /// The edit set command.
        /// </value>
        public ICommand EditSetCommand { get; private set; }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel()
        {
            this.InitializeCommands();

            // The folder prompt is modal and runs inside construction, so the view model finishes
            // building only after the dialog closes. The path may still be invalid afterwards.
            if (!Storage.IsLoLPathValid)
            {
                var dialog = new SelectFolderDialogView();
                dialog.ShowDialog();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            this.EditSetCommand = new DelegateCommand(o => this.EditSet(o));
        }

        /// <summary>
        /// Edits the set.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void EditSet(object parameter)
        {
            // The parameter must be a KeybindingSetViewModel. Any other value, including null,
            // gives an invalid cast or a dialog with no data.
            var setViewModel = (KeybindingSetViewModel)parameter;
            var dialog = new EditDialogView
            {
                DataContext = setViewModel
            };

            dialog.ShowDialog();
        }
        #endregion
    }
}
