/*
 * Shows a topmost notification card near the bottom-right corner of the working area of one
 * screen. That screen is the one under the main window's centre, or under the cursor if the main
 * window is hidden. ShowMessage fills in the text, positions the card, cancels any pending
 * auto-hide and shows it. Because ShowMessage stops the timer, SetAutoHideDelay has to be called
 * after it for a delay to take effect. Any close the user starts is cancelled and turned into a
 * hide, so the same instance can be shown again. Only ForceClose lets the window really close.
 */
using System;
using System.Drawing;
using System.Windows;
using Forms = System.Windows.Forms;

namespace TeachDesktop
{
    public sealed partial class ToastWindow : Window
    {
        /// <summary>
        /// Runs once per arming: the tick handler stops it before hiding the card.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer autoHideTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Set only by ForceClose; while false, OnClosing cancels every close and hides instead.
        /// </summary>
        private bool allowClose;

        public ToastWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.Manual;
            CloseButton.Click += OnCloseButtonClick;
            autoHideTimer.Tick += OnAutoHideTimerTick;
            Closing += OnClosing;
        }

        public void ShowMessage(string title, string message)
        {
            TitleText.Text = string.IsNullOrWhiteSpace(title) ? string.Empty : title.Trim();
            MessageText.Text = string.IsNullOrWhiteSpace(message) ? string.Empty : message.Trim();
            // On the first call the window has not been shown yet, so ToDeviceIndependent may take
            // its DPI fallback path.
            PositionWindow();
            AppLog.Info("AI提示悬浮卡片显示。Left：" + Left + "，Top：" + Top + "，Width：" + Width + "，Height：" + Height + StringResolver.Resolve(1352419613));
            autoHideTimer.Stop();
            if (!IsVisible)
            {
                Show();
            }

            // Restores the card if it was minimised and puts it above other windows again;
            // HideAndActivateMain clears Topmost when the card hides.
            WindowState = WindowState.Normal;
            Topmost = true;
        }

        public void SetAutoHideDelay(int? milliseconds)
        {
            autoHideTimer.Stop();
            // Null, zero or a negative value leaves the timer stopped, so the card stays up until
            // it is closed or hidden.
            if (milliseconds.HasValue && milliseconds.Value > 0)
            {
                autoHideTimer.Interval = TimeSpan.FromMilliseconds(milliseconds.Value);
                autoHideTimer.Start();
            }
        }

        public void ForceClose()
        {
            allowClose = true;
            Close();
        }

        private void PositionWindow()
        {
            // Screen.FromPoint and WorkingArea both use device pixels; the work area is converted
            // so it can be compared with Width and Height, which are in DIPs.
            Forms.Screen screen = Forms.Screen.FromPoint(GetAnchorPoint());
            Rect workArea = ToDeviceIndependent(screen.WorkingArea);
            // Keeps a 20 DIP gap from the right edge but never less than 12 DIP from the left.
            // With Left 0, Width 1920 and a card 360 wide, max(12, 1540) gives 1540. A card wider
            // than the area is pinned at 12.
            Left = Math.Max(workArea.Left + 12, workArea.Left + workArea.Width - Width - 20);
            Top = Math.Max(workArea.Top + 12, workArea.Top + workArea.Height - Height - 20);
        }

        private static System.Drawing.Point GetAnchorPoint()
        {
            if (System.Windows.Application.Current?.MainWindow != null)
            {
                Window mainWindow = System.Windows.Application.Current.MainWindow;
                if (mainWindow.IsVisible)
                {
                    // The centre is in DIPs and Screen.FromPoint takes device pixels.
                    System.Windows.Point centre = PresentationSource.FromVisual(mainWindow).CompositionTarget.TransformToDevice.Transform(new System.Windows.Point(mainWindow.Left + mainWindow.Width / 2, mainWindow.Top + mainWindow.Height / 2));
                    return new System.Drawing.Point((int)Math.Round(centre.X), (int)Math.Round(centre.Y));
                }
            }

            // The cursor position is already in device pixels, so it needs no conversion.
            return Forms.Cursor.Position;
        }

        private Rect ToDeviceIndependent(Rectangle area)
        {
            // A window that has never been shown may have no presentation source yet, which is why
            // there is a fallback below.
            System.Windows.PresentationSource source = System.Windows.PresentationSource.FromVisual(this);
            if (source?.CompositionTarget != null)
            {
                System.Windows.Media.Matrix transform = source.CompositionTarget.TransformFromDevice;
                System.Windows.Point topLeft = transform.Transform(new System.Windows.Point(area.Left, area.Top));
                System.Windows.Point bottomRight = transform.Transform(new System.Windows.Point(area.Right, area.Bottom));
                return new Rect(topLeft, bottomRight);
            }

            DpiScale dpi = System.Windows.Media.VisualTreeHelper.GetDpi(this);
            // Divides by the DPI scale: 1920 pixels at scale 1.5 become 1280 DIP.
            return new Rect(area.Left / dpi.DpiScaleX, area.Top / dpi.DpiScaleY, area.Width / dpi.DpiScaleX, area.Height / dpi.DpiScaleY);
        }

        private void OnAutoHideTimerTick(object sender, EventArgs e)
        {
            autoHideTimer.Stop();
            HideAndActivateMain();
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            autoHideTimer.Stop();
            if (allowClose)
            {
                return;
            }

            // Cancelling keeps the window object alive so that later ShowMessage calls can reuse
            // it.
            e.Cancel = true;
            HideAndActivateMain();
        }

        private void HideAndActivateMain()
        {
            Topmost = false;
            Hide();
            // The launcher is only reactivated when it is the application's main window and
            // visible.
            if (System.Windows.Application.Current?.MainWindow is RadialLauncherWindow launcher && launcher.IsVisible)
            {
                launcher.Activate();
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Unlike the timer and the cancelled close, the close button only hides the card; it
            // leaves Topmost set and does not activate the launcher.
            autoHideTimer.Stop();
            Hide();
        }
    }
}
