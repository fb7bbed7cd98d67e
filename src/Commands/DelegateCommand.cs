namespace Keybinder.Commands
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Delegate command.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// The timer.
        /// </summary>
        private static readonly DispatcherTimer timer = new DispatcherTimer
        {
            Interval = new TimeSpan(0, 0, 0, 0, 300)
        };

        /// <summary>
        /// The can execute method.
        /// </summary>
        private readonly Predicate<object> canExecute;

        /// <summary>
        /// The method to perform.
        /// </summary>
        private readonly Action<object> execute;

        /// <summary>
        /// Initializes static members of the <see cref="DelegateCommand"/> class.
        /// </summary>
        static DelegateCommand()
        {
            // Let the timer raise CommandManager.RequerySuggested periodically.
            timer.Tick += (o, e) =>
                {
                    // Every 300 ms, can-execute is re-queried for all commands across the app, so
                    // state changes outside WPF's input events still refresh buttons.
                    CommandManager.InvalidateRequerySuggested();
                };
            // The timer starts with the first command and runs for the life of the process. It
            // must be created on the UI thread, whose dispatcher it binds to.
            timer.Start();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        public DelegateCommand(Action<object> execute = null, Predicate<object> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        public DelegateCommand(Action execute = null, Func<bool> canExecute = null)
            : this((Action<object>)null, null)
        {
            if (execute != null)
            {
                // A null action becomes a no-op rather than an error, because Execute checks for
                // null.
                this.execute = o => execute();
            }

            if (canExecute != null)
            {
                this.canExecute = o => canExecute();
            }
        }
        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Handlers go to RequerySuggested, which CommandManager holds weakly. Subscribers
                // must keep their own references.
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            if (this.execute != null)
            {
                this.execute(parameter);
            }
        }
        #region Methods

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // A missing predicate means the command is always enabled.
            return this.canExecute == null || this.canExecute(parameter);
        }
        #endregion
    }
}
