namespace Keybinder.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainView" /> class.
        /// </summary>
        public MainView()
        {
            // This loads the matching XAML, which is found for view model items through the
            // ViewSelector registration.
            InitializeComponent();
        }
    }
}
