namespace Keybinder.Controls
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Popup shown at the mouse position that fades out when the mouse leaves it.
    /// </summary>
    public class TrayPopup : Popup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrayPopup"/> class.
        /// </summary>
        public TrayPopup()
        {
            // General settings:
            this.AllowsTransparency = true;
            // With placement at the mouse, the popup opens where the tray icon was clicked.
            this.Placement = PlacementMode.Mouse;

            // Set focus on the popup on open:
            this.Opened += this.FocusThis;

            // Make it animateable close:
            this.MouseLeave += this.FadeOut;
        }

        /// <summary>
        /// Brings the popup's window to the foreground when it appears.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void FocusThis(object sender, EventArgs args)
        {
            // The popup content lives in its own window. Bringing that window to the front lets it
            // take keyboard focus and fire MouseLeave. This requires Child to be set and shown,
            // otherwise the handle lookup gets null.
            var source = (HwndSource)HwndSource.FromVisual(this.Child);
            NativeMethods.SetForegroundWindow(source.Handle);
        }

        /// <summary>
        /// Specifies a fade-animation when the window is closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void FadeOut(object sender, EventArgs args)
        {
            var fade = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = new Duration(TimeSpan.FromSeconds(0.1))
            };

            var storyboard = new Storyboard();
            // FillBehavior Stop resets opacity to 1 when the fade ends. Because the popup is
            // closed at that point, it reopens fully visible.
            storyboard.FillBehavior = FillBehavior.Stop;
            storyboard.Children.Add(fade);

            Storyboard.SetTarget(fade, this.Child);
            Storyboard.SetTargetProperty(fade, new PropertyPath("Opacity"));

            // The popup closes only after the 0.1 second fade. If the mouse returns during the
            // fade, it still closes.
            storyboard.Completed += (o, e) => this.IsOpen = false;

            storyboard.Begin();
        }

        /// <summary>
        /// Imports native methods.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Sets the foreground window.
            /// </summary>
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool SetForegroundWindow(IntPtr hWnd);
        }
    }
}
