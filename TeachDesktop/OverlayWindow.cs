/*
 * Shows a full-screen notice on the monitor that holds the main window, or else the monitor under
 * the cursor, and sizes its title and subtitle text to fit that screen. ShowNotice fills the text
 * blocks, moves the window over the chosen screen and shows it topmost. StartAutoHide may then arm
 * a one-shot timer that hides the window and reactivates the main window. A user close is
 * cancelled and turned into a hide, so the same instance is reused until ForceClose. Font sizes
 * are recomputed whenever the window is resized.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Drawing = System.Drawing;

namespace TeachDesktop
{
    /// <summary>
    /// 全屏提示窗口，可定时自动隐藏。
    /// </summary>
    public sealed partial class OverlayWindow : Window
    {
        /// <summary>
        /// One shared timer; the close button, the tick handler, the closing handler, ShowNotice
        /// and StartAutoHide all stop it first, so only one countdown can be pending.
        /// </summary>
        private readonly DispatcherTimer autoHideTimer = new DispatcherTimer();

        /// <summary>
        /// Set only by ForceClose; while false, closing is cancelled and the window is hidden
        /// instead.
        /// </summary>
        private bool allowClose;

        public OverlayWindow()
        {
            InitializeComponent();
            // The close button only hides the window; unlike the timer and the closing handler, it
            // does not clear Topmost or activate the main window.
            CloseButton.Click += delegate
            {
                autoHideTimer.Stop();
                Hide();
            };
            // The timer is stopped on its first tick, so it acts as a one-shot hide.
            autoHideTimer.Tick += delegate
            {
                autoHideTimer.Stop();
                ReturnFocusToMainWindow();
            };
            // Closing is cancelled unless ForceClose set allowClose first, so an Alt+F4 or system
            // close hides the window instead of destroying it.
            Closing += delegate(object sender, System.ComponentModel.CancelEventArgs args)
            {
                autoHideTimer.Stop();
                if (allowClose)
                {
                    return;
                }

                args.Cancel = true;
                ReturnFocusToMainWindow();
            };
            // Sizing depends on ActualWidth and ActualHeight, so the fonts are refitted whenever
            // the window changes size, such as when it is moved to another screen.
            SizeChanged += delegate
            {
                ApplyFontSizes();
            };
        }

        public void ShowNotice(string title, string subtitle, string message)
        {
            // Blank or null messages are stored as an empty string, and the block is collapsed;
            // otherwise the trimmed message gets a fixed prefix.
            MessageBlock.Text = string.IsNullOrWhiteSpace(message) ? string.Empty : StringResolver.Resolve(873957192) + message.Trim();
            MessageBlock.Visibility = string.IsNullOrWhiteSpace(MessageBlock.Text) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            TitleBlock.Text = string.IsNullOrWhiteSpace(title) ? string.Empty : title.Trim();
            TitleBlock.Visibility = string.IsNullOrWhiteSpace(TitleBlock.Text) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            SubtitleBlock.Text = string.IsNullOrWhiteSpace(subtitle) ? string.Empty : subtitle.Trim();
            // Placement runs before Show, so the window first appears already covering the target
            // screen.
            EnsureFullScreenState();
            // Showing a new notice cancels any pending auto-hide; the caller must call
            // StartAutoHide again after ShowNotice if it wants a countdown.
            autoHideTimer.Stop();
            if (!IsVisible)
            {
                Show();
            }
            WindowState = System.Windows.WindowState.Normal;
            // Called after Show so that ActualWidth and ActualHeight can be non-zero; SizeChanged
            // repeats the fit if layout settles later.
            ApplyFontSizes();
            Topmost = true;
        }


        /// <summary>
        /// Null, zero or negative seconds leave the window shown until it is closed or hidden.
        /// </summary>
        public void StartAutoHide(int? displaySeconds)
        {
            autoHideTimer.Stop();
            if (displaySeconds.HasValue && displaySeconds.Value > 0)
            {
                autoHideTimer.Interval = TimeSpan.FromSeconds(displaySeconds.Value);
                autoHideTimer.Start();
            }
        }

        /// <summary>
        /// The only path that really closes the window; the closing handler sees allowClose and
        /// lets the close proceed.
        /// </summary>
        public void ForceClose()
        {
            allowClose = true;
            Close();
        }

        private void ApplyFontSizes()
        {
            // Before the first layout the actual size is zero, and any fit would produce nonsense,
            // so nothing is changed.
            if (ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            // Longer text gets a larger divisor. For example, at 1920 wide the title target is
            // min(max(34, 96), 92) = 92, and a 12-character title divides it by 1.12, giving about
            // 82.1.
            double titleScale = CalculateTextLineWidthScale(TitleBlock.Text);
            double subtitleScale = CalculateTextLineWidthScale(SubtitleBlock.Text);
            double titlePreferred = Math.Min(Math.Max(34.0, ActualWidth * 0.050), 92.0) / titleScale;
            // With the same 1920 width, the subtitle target is min(max(68, 278.4), 220) = 220; a
            // 30-character subtitle divides it by 1.30, giving about 169.2.
            double subtitlePreferred = Math.Min(Math.Max(68.0, ActualWidth * 0.145), 220.0) / subtitleScale;
            // A hidden title keeps its old size. The subtitle is always fitted, and it gets more
            // height (70% instead of 56%) and five lines instead of four when there is no title.
            if (TitleBlock.Visibility == System.Windows.Visibility.Visible)
            {
                TitleBlock.FontSize = FindOptimalFontSize(TitleBlock, TitleBlock.Text, Math.Max(26.0, titlePreferred), 28.0, ActualWidth * 0.84, ActualHeight * 0.12, 2);
            }
            SubtitleBlock.FontSize = FindOptimalFontSize(SubtitleBlock, SubtitleBlock.Text, Math.Max(34.0, subtitlePreferred), 26.0, ActualWidth * 0.84, string.IsNullOrWhiteSpace(TitleBlock.Text) ? ActualHeight * 0.70 : ActualHeight * 0.56, string.IsNullOrWhiteSpace(TitleBlock.Text) ? 5 : 4);
        }

        /// <summary>
        /// Steps down from the preferred size in steps of 2 until the wrapped text fits the width,
        /// the height and the line limit. If none fits, or if preferred is already below minimum so
        /// the loop never runs, the minimum is returned.
        /// </summary>
        private double FindOptimalFontSize(TextBlock target, string content, double preferred, double minimum, double availableWidth, double availableHeight, int maximumLines)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return minimum;
            }

            Typeface typeface = new Typeface(target.FontFamily, target.FontStyle, target.FontWeight, target.FontStretch);
            for (double candidate = preferred; candidate >= minimum; candidate -= 2.0)
            {
                // MaxTextWidth makes FormattedText wrap, so Height grows with the number of
                // wrapped lines.
                FormattedText formatted = new FormattedText(content, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, candidate, System.Windows.Media.Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip)
                {
                    MaxTextWidth = availableWidth,
                    TextAlignment = target.TextAlignment
                };
                // The line count is estimated by assuming a line height of 1.28 times the font
                // size. For example, at size 50 a measured height of 190 gives ceil(190 / 64) = 3
                // lines.
                double actualLineHeight = candidate * 1.28;
                int actualLines = Math.Max(1, (int)Math.Ceiling(formatted.Height / actualLineHeight));
                if (formatted.Width <= availableWidth && formatted.Height <= availableHeight && actualLines <= maximumLines)
                {
                    return candidate;
                }
            }

            return minimum;
        }

        private void EnsureFullScreenState()
        {
            // Screen bounds are in device pixels, while Left, Top, Width and Height are in DIPs,
            // so the rectangle is converted before it is assigned.
            Rect bounds = ToDeviceIndependent(System.Windows.Forms.Screen.FromPoint(GetWindowsScreenSelectionPoint()).Bounds);
            Left = bounds.Left;
            Top = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;
        }

        /// <summary>
        /// 主窗口可见时按其中心选中屏幕；否则回退到鼠标所在屏幕。
        /// </summary>
        private static Drawing.Point GetWindowsScreenSelectionPoint()
        {
            System.Windows.Window mainWindow = System.Windows.Application.Current?.MainWindow;
            if (mainWindow != null && mainWindow.IsVisible)
            {
                // The centre is in DIPs and Screen.FromPoint takes device pixels.
                System.Windows.Point centre = PresentationSource.FromVisual(mainWindow).CompositionTarget.TransformToDevice.Transform(new System.Windows.Point(
                    mainWindow.Left + mainWindow.Width / 2.0,
                    mainWindow.Top + mainWindow.Height / 2.0));
                // Rounded to whole device pixels, because Screen.FromPoint takes an integer point.
                return new Drawing.Point((int)Math.Round(centre.X), (int)Math.Round(centre.Y));
            }

            return System.Windows.Forms.Cursor.Position;
        }

        /// <summary>
        /// Windows Screen 使用设备像素；WPF 窗口使用 DIP，必须按当前监视器换算。
        /// </summary>
        private Rect ToDeviceIndependent(Drawing.Rectangle deviceArea)
        {
            // The source exists only once the window has a handle. Before the first Show, the
            // conversion falls back to the DPI scale.
            PresentationSource source = PresentationSource.FromVisual(this);
            if (source?.CompositionTarget != null)
            {
                Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
                System.Windows.Point topLeft = fromDevice.Transform(new System.Windows.Point(deviceArea.Left, deviceArea.Top));
                System.Windows.Point bottomRight = fromDevice.Transform(new System.Windows.Point(deviceArea.Right, deviceArea.Bottom));
                return new Rect(topLeft, bottomRight);
            }

            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            // Fallback division, for example a 1920×1080 screen at a 1.5 scale gives a 1280×720
            // DIP rect.
            return new Rect(deviceArea.Left / dpi.DpiScaleX, deviceArea.Top / dpi.DpiScaleY, deviceArea.Width / dpi.DpiScaleX, deviceArea.Height / dpi.DpiScaleY);
        }

        /// <summary>
        /// Maps the trimmed length to a divisor: 8 characters or fewer gives 1.0, 9–20 gives 1.12,
        /// 21–40 gives 1.30, 41–80 gives 1.55, and anything longer gives 1.85. Blank text gives
        /// 1.0.
        /// </summary>
        private static double CalculateTextLineWidthScale(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 1.0;
            }

            int length = text.Trim().Length;
            if (length <= 8)
            {
                return 1.0;
            }

            if (length <= 20)
            {
                return 1.12;
            }

            if (length <= 40)
            {
                return 1.30;
            }

            if (length <= 80)
            {
                return 1.55;
            }

            return 1.85;
        }

        private void ReturnFocusToMainWindow()
        {
            // Topmost is cleared before hiding, so that the next Show does not inherit it before
            // ShowNotice sets it again.
            Topmost = false;
            Hide();
            // Activation happens only when the main window is a RadialLauncherWindow and is
            // visible; otherwise the overlay just hides.
            RadialLauncherWindow mainWindow = System.Windows.Application.Current?.MainWindow as RadialLauncherWindow;
            if (mainWindow != null && mainWindow.IsVisible)
            {
                mainWindow.Activate();
            }
        }
    }
}
