namespace Keybinder.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;

    using Keybinder.Models;

    /// <summary>
    /// Interaction logic for SelectFolderDialogView.xaml
    /// </summary>
    public partial class SelectFolderDialogView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectFolderDialogView"/> class.
        /// </summary>
        public SelectFolderDialogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the Click event of the BrowseClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            var picker = new System.Windows.Forms.FolderBrowserDialog();
            if (picker.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only a folder chosen with OK fills the box. Cancel leaves any text the user
                // typed.
                this.Path.Text = picker.SelectedPath;
            }
        }

        /// <summary>
        /// Handles the Click event of the SaveClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SaveClick(object sender, RoutedEventArgs e)
        {
            // The typed or picked text is stored as is, with no check for an empty path or a
            // missing folder. Whether it is valid is left to Storage.
            Storage.LoLPath = this.Path.Text;
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the CloseDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            // Cancel closes without storing anything. The path may then stay invalid for the rest
            // of the run.
            this.Close();
        }
    }
}
