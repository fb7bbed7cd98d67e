/*
 * Code-behind for an edit dialog window whose only logic here closes the window from a routed
 * event handler.
 */
using System.Windows;
using Keybinder.Models;

namespace Keybinder.Views
{
    /// <summary>
    /// Interaction logic for EditDialogView.xaml
    /// </summary>
    public partial class EditDialogView : Window
    {
        public EditDialogView()
        {
            InitializeComponent();
        }

		private void CloseDialog(object sender, RoutedEventArgs e)
		{
			Close();
		}
    }
}
