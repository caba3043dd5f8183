/*
 * Shows a popup window with header, message and detail text near the bottom-right corner of the
 * working area of one screen: the screen holding the visible main window, or else the screen under
 * the cursor. Callers fill in and show the popup with ShowDetails, and may then start an auto-hide
 * with StartCloseTimer. The OK button, the timer and any close request only hide the window, so
 * the same instance can be shown again. The timer and close requests also reactivate the launcher
 * window when it is visible. Only ForceClose lets the window really close.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TeachDesktop
{
    /// <summary>
    /// InfoPopup.xaml 的交互逻辑
    /// </summary>
    public sealed partial class InfoPopup : Window
    {
        /// <summary>
        /// Used once per show: each tick stops it, and ShowDetails stops it, so a new message is
        /// not hidden by a countdown started for the previous one.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _autoCloseTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Set only by ForceClose; while it is false, the Closing handler cancels the close and
        /// hides the window instead.
        /// </summary>
        private bool _allowClose;

        public InfoPopup()
        {
            InitializeComponent();
            // Manual startup location, so the Left and Top values set by PositionNearTargetScreen
            // are the ones used.
            WindowStartupLocation = WindowStartupLocation.Manual;
            OkButton.Click += (sender, args) =>
            {
                _autoCloseTimer.Stop();
                Hide();
            };
            _autoCloseTimer.Tick += AutoCloseTimer_Tick;
            Closing += (_, args) =>
            {
                _autoCloseTimer.Stop();
                if (_allowClose)
                {
                    return;
                }

                // Cancelling keeps the window object alive for the next ShowDetails call, because
                // WPF cannot show a window again after it has closed.
                args.Cancel = true;
                HideAndRestoreMainWindow();
            };
        }

        public void ShowDetails(string content, string detail, string header)
        {
            // A null or blank header gives empty text, and the next line then collapses the header
            // row; otherwise the header is indented by three spaces.
            HeaderText.Text = string.IsNullOrWhiteSpace(header) ? string.Empty : "   " + header.Trim();
            HeaderText.Visibility = string.IsNullOrWhiteSpace(HeaderText.Text) ? Visibility.Collapsed : Visibility.Visible;
            MessageText.Text = string.IsNullOrWhiteSpace(content) ? string.Empty : content.Trim();
            DetailText.Text = string.IsNullOrWhiteSpace(detail) ? string.Empty : detail.Trim();
            // Runs before Show, so the window first appears at its final position.
            PositionNearTargetScreen();
            AppLog.Info("InfoPopup position: Left=" + Left + ", Top=" + Top + ", Width=" + Width + ", Height=" + Height + ".");
            _autoCloseTimer.Stop();
            if (!IsVisible)
            {
                Show();
            }

            WindowState = WindowState.Normal;
            Topmost = true;
        }

        /// <summary>
        /// A null, zero or negative delay leaves the timer stopped, so the popup stays until OK or
        /// a close request; 3000 hides it about three seconds later through
        /// HideAndRestoreMainWindow.
        /// </summary>
        public void StartCloseTimer(int? hideDelayMs)
        {
            _autoCloseTimer.Stop();
            if (hideDelayMs.HasValue && hideDelayMs.Value > 0)
            {
                _autoCloseTimer.Interval = TimeSpan.FromMilliseconds(hideDelayMs.Value);
                _autoCloseTimer.Start();
            }
        }

        public void ForceClose()
        {
            _allowClose = true;
            Close();
        }

        private void PositionNearTargetScreen()
        {
            var targetPoint = ResolveTargetScreenPoint();
            var workArea = System.Windows.Forms.Screen.FromPoint(targetPoint).WorkingArea;
            var rect = ToWpfRect(workArea);

            // Keeps a 20-DIP gap from the right and bottom edges, but never goes nearer than 12
            // DIPs to the left or top edge; for a 0,0,1920x1040 area and a 400x200 window this
            // gives Left = max(12, 1500) = 1500 and Top = max(12, 820) = 820.
            Left = Math.Max(rect.Left + 12, rect.Left + rect.Width - Width - 20);
            Top = Math.Max(rect.Top + 12, rect.Top + rect.Height - Height - 20);
        }

        private static System.Drawing.Point ResolveTargetScreenPoint()
        {
            var mainWindow = System.Windows.Application.Current?.MainWindow;
            if (mainWindow != null && mainWindow.IsVisible)
            {
                // The centre is in DIPs and Screen.FromPoint takes device pixels.
                var centre = PresentationSource.FromVisual(mainWindow).CompositionTarget.TransformToDevice.Transform(new Point(
                    mainWindow.Left + (mainWindow.Width / 2),
                    mainWindow.Top + (mainWindow.Height / 2)));
                return new System.Drawing.Point((int)Math.Round(centre.X), (int)Math.Round(centre.Y));
            }

            // The cursor position is already in device pixels, so it needs no transform.
            return System.Windows.Forms.Cursor.Position;
        }

        /// <summary>
        /// Converts the device-pixel work area to DIPs with this window's composition transform;
        /// before the window has a presentation source, it divides by the DPI scale instead, so at
        /// 150% a 2880x1560 area becomes 1920x1040.
        /// </summary>
        private Rect ToWpfRect(System.Drawing.Rectangle rectangle)
        {
            var source = PresentationSource.FromVisual(this);
            if (source?.CompositionTarget != null)
            {
                var matrix = source.CompositionTarget.TransformFromDevice;
                var topLeft = matrix.Transform(new Point(rectangle.Left, rectangle.Top));
                var bottomRight = matrix.Transform(new Point(rectangle.Right, rectangle.Bottom));
                return new Rect(topLeft, bottomRight);
            }

            var fallbackDpi = VisualTreeHelper.GetDpi(this);
            return new Rect(
                rectangle.Left / fallbackDpi.DpiScaleX,
                rectangle.Top / fallbackDpi.DpiScaleY,
                rectangle.Width / fallbackDpi.DpiScaleX,
                rectangle.Height / fallbackDpi.DpiScaleY);
        }

        private void AutoCloseTimer_Tick(object sender, EventArgs e)
        {
            _autoCloseTimer.Stop();
            HideAndRestoreMainWindow();
        }

        private void HideAndRestoreMainWindow()
        {
            // Topmost is cleared when the popup hides, and ShowDetails sets it again on the next
            // show.
            Topmost = false;
            Hide();
            if (System.Windows.Application.Current?.MainWindow is RadialLauncherWindow mainWindow && mainWindow.IsVisible)
            {
                mainWindow.Activate();
            }
        }
    }
}
