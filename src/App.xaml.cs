namespace Keybinder
{
    using System;
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// App main class.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="App" /> class.
        /// </summary>
        public App()
        {
            // Views must be registered before the startup window loads, because a view selector
            // that runs with no registrations finds no view for any item.
            Bootstrapper.InitializeApplication();
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public static string Title
        {
            get
            {
                // This reads the executing assembly's title attribute. If the assembly has no such
                // attribute, the cast gives null and reading Title throws.
                var attribute =
                    (AssemblyTitleAttribute)
                    Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
                return attribute.Title;
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public static Version Version
        {
            get
            {
                // This uses the entry assembly rather than the executing one. The two agree when
                // this executable is the process that was started.
                return Assembly.GetEntryAssembly().GetName().Version;
            }
        }
    }
}
