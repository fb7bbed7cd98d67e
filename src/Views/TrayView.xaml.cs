namespace Keybinder.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TrayView.xaml
    /// </summary>
    public partial class TrayView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrayView" /> class.
        /// </summary>
        public TrayView()
        {
            // This loads the matching XAML. The view is chosen for TrayViewModel items through
            // ViewSelector.
            this.InitializeComponent();
        }
    }
}
