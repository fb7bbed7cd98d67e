/*
 * Maps each view model type to its view in ViewSelector once, at App construction, so that
 * template selection finds a registered view.
 */
namespace Keybinder
{
    using Keybinder.ViewModels;
    using Keybinder.Views;

    /// <summary>
    /// Bootstrapper.
    /// </summary>
    internal static class Bootstrapper
    {
        #region Public Methods

        /// <summary>
        /// Initializes the application.
        /// </summary>
        public static void InitializeApplication()
        {
            RegisterViews();
        }

        #endregion

        #region Methods


        /// <summary>
        /// Registers the views.
        /// </summary>
        private static void RegisterViews()
        {
            // Registering the same view model type twice throws ArgumentException; these two types
            // don't derive from each other, so their order is free.
            ViewSelector.Register<MainViewModel, MainView>();
            ViewSelector.Register<TrayViewModel, TrayView>();
        }
        #endregion
    }
}
