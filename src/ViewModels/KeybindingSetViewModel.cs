namespace Keybinder.ViewModels
{
    using System.Windows;
    using System.Windows.Input;

    using Keybinder.Commands;
    using Keybinder.Models;

    /// <summary>
    /// Keybinding set view model.
    /// </summary>
    public class KeybindingSetViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// The title.
        /// </summary>
        private string workingTitle;

        /// <summary>
        /// The description.
        /// </summary>
        private string workingDescription;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KeybindingSetViewModel" /> class.
        /// </summary>
        /// <param name="set">The set.</param>
        public KeybindingSetViewModel(KeybindingSet set)
        {
            // The working copies start from the model so that edits stay local until Save copies
            // them back. Discarding the edits restores them from the model.
            this.Set = set;
            this.WorkingTitle = set.Title;
            this.WorkingDescription = set.Description;
            this.InitializeCommands();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the set.
        /// </summary>
        /// <value>
        /// The set.
        /// </value>
        public KeybindingSet Set { get; private set; }

        /// <summary>
        /// Gets the activate command.
        /// </summary>
        /// <value>
        /// The activate command.
        /// </value>
        public ICommand ActivateCommand { get; private set; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// Gets the remove command.
        /// </summary>
        /// <value>
        /// The remove command.
        /// </value>
        public ICommand RemoveCommand { get; private set; }

        /// <summary>
        /// Gets the discard changes command.
        /// </summary>
        /// <value>
        /// The discard changes command.
        /// </value>
        public ICommand DiscardChangesCommand { get; private set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string WorkingTitle
        {
            get
            {
                return this.workingTitle;
            }

            set
            {
                if (this.workingTitle != value)
                {
                    this.workingTitle = value;
                    this.OnPropertyChanged("WorkingTitle");
                }
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string WorkingDescription
        {
            get
            {
                return this.workingDescription;
            }

            set
            {
                if (this.workingDescription != value)
                {
                    this.workingDescription = value;
                    this.OnPropertyChanged("WorkingDescription");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Activates this instance.
        /// </summary>
        private void Activate()
        {
            // Can't change to a set that doesn't exist on disk.
            if (string.IsNullOrEmpty(Set.FileName))
            {
                // A set whose FileName is empty has never been written, so nothing on disk can be
                // made active and the command quietly does nothing.
                return;
            }

            Storage.SetActiveSet(Set);
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        private void Save()
        {
            // Both working values are pushed to the model before storage persists it, so the saved
            // file reflects the current edits.
            this.Set.Title = this.WorkingTitle;
            this.Set.Description = this.WorkingDescription;

            Storage.SaveSet(this.Set);
        }

        /// <summary>
        /// Removes this instance.
        /// </summary>
        private void Remove()
        {
            Storage.RemoveSet(this.Set);
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            // Each command uses the parameterless overload, so a command parameter is ignored.
            // With no can-execute predicate, every command is always enabled.
            this.ActivateCommand = new DelegateCommand(this.Activate);
            this.SaveCommand = new DelegateCommand(this.Save);
            this.RemoveCommand = new DelegateCommand(this.Remove);
            this.DiscardChangesCommand = new DelegateCommand(this.DiscardChanges);
        }

        /// <summary>
        /// This reverts the working title and description to the model's values. Setters that
        /// compare values raise change notices only for fields that actually differ.
        /// </summary>
        private void DiscardChanges()
        {
            this.WorkingTitle = this.Set.Title;
            this.WorkingDescription = this.Set.Description;
        }
        #endregion
    }
}
