/*
 * Main window that runs a Windows Forms tray icon, taken from the XAML resources, alongside the
 * WPF window. Minimizing removes the taskbar button, double-clicking the icon restores the window,
 * and right-clicking opens a popup resource.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;

namespace Keybinder
{
    /// <summary>
    /// Interaction logic for HostWindow.xaml
    /// </summary>
    public partial class HostWindow : Window
    {
        public HostWindow()
        {
            InitializeComponent();

            StateChanged += UpdateTaskbar;

            var trayIcon = (Forms.NotifyIcon)TryFindResource("TrayIcon");
            // The icon is the running executable's associated icon, and the tooltip text is the
            // window title.
            trayIcon.Icon = Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            trayIcon.Text = Title;

            trayIcon.MouseDoubleClick += (o, e) =>
                {
                    WindowState = WindowState.Normal;
                    Activate();
                    Focus();
                };

            trayIcon.MouseClick += TrayIconClick;
            trayIcon.Visible = true;

            // Hidden on exit so the icon leaves the notification area together with the
            // application.
            Application.Current.Exit += (o, e) => { trayIcon.Visible = false; };
        }

        void UpdateTaskbar(object sender, EventArgs e)
        {
            ShowInTaskbar = (WindowState != WindowState.Minimized);
        }

        private void TrayIconClick(object sender, Forms.MouseEventArgs e)
        {
            // Only a right click opens the popup; other buttons are ignored, and double clicks are
            // handled in the constructor.
            if (e.Button != Forms.MouseButtons.Right)
            { return; }

            var popup = (Popup) TryFindResource("TrayPopup");
            popup.IsOpen = true;
        }
    }
}
