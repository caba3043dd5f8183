/*
 * Shows a one-line banner across the top of a screen's working area, scrolling its text from right
 * to left; the screen is the one holding the visible main window, or else the one under the
 * cursor. ShowMessage sets the text, places and shows the window, then waits until layout is done
 * to size the font and start a 16 ms timer that moves the text left until it has fully passed the
 * canvas's left edge. The hide delay passed to ShowMessage is only stored; it takes effect when
 * ScheduleHide is called, which hides the window after that delay or 2.5 seconds. Close requests
 * hide the window unless ForceClose was called, and hiding reactivates the visible launcher
 * window.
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
    /// ScrollToast.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ScrollToast : Window
    {
        /// <summary>
        /// Scroll animation timer; it stops itself once the text has moved past _endX.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();
        private readonly System.Windows.Threading.DispatcherTimer _autoHideTimer = new System.Windows.Threading.DispatcherTimer();
        private bool _allowClose;
        /// <summary>
        /// Current left edge of the text on the canvas, in DIPs; it starts at the canvas width and
        /// falls by _pixelsPerTick on each tick.
        /// </summary>
        private double _startX;
        /// <summary>
        /// The negative text width, the position at which the right end of the text reaches the
        /// canvas's left edge.
        /// </summary>
        private double _endX;
        /// <summary>
        /// Step per tick, at least 2.5 DIPs, so wider windows scroll faster; a 1920-DIP window
        /// moves 6 DIPs per tick.
        /// </summary>
        private double _pixelsPerTick;
        /// <summary>
        /// Stored by the last ShowMessage and read only by StartAutoHideTimer; null or non-positive
        /// values mean the 2500 ms default.
        /// </summary>
        private int? _hideDelayMs;

        public ScrollToast()
        {
            InitializeComponent();
            _timer.Interval = TimeSpan.FromMilliseconds(16);
            _timer.Tick += Timer_Tick;
            _autoHideTimer.Tick += AutoHideTimer_Tick;
            Closing += (_, e) =>
            {
                _timer.Stop();
                _autoHideTimer.Stop();
                if (_allowClose)
                {
                    return;
                }

                e.Cancel = true;
                HideAndRestoreMainWindow();
            };
        }

        public void ShowMessage(string text, int? hideDelayMs, string sourcePath)
        {
            var normalizedText = string.IsNullOrWhiteSpace(text) ? string.Empty : text.Trim();
            // A non-blank source path is put inside corner brackets with a trailing full stop and
            // placed before the message.
            var sourcePrefix = string.IsNullOrWhiteSpace(sourcePath) ? string.Empty : "『" + sourcePath.Trim() + "』.";
            MessageText.Text = sourcePrefix + normalizedText;

            // Resets the window to the top strip of the target work area at height 76;
            // ApplyDynamicFontSize changes the height later.
            ApplyScreenBounds();
            // Both timers stop, so a new message restarts the scroll and cancels a hide still
            // pending from an earlier message.
            _timer.Stop();
            _autoHideTimer.Stop();

            _hideDelayMs = hideDelayMs;

            if (!IsVisible)
            {
                Show();
            }

            WindowState = WindowState.Normal;
            Topmost = true;

            // 等待窗口加载完成后再测量和启动,确保UI元素已经渲染完成
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ApplyDynamicFontSize();
                // Forces layout after the font and height change, so the ActualWidth values read
                // below match the new text size.
                UpdateLayout();

                var travelDistance = ScrollCanvas.ActualWidth;
                if (travelDistance <= 0)
                {
                    // If the canvas has not been measured, the window width minus the border's
                    // horizontal padding is used instead.
                    travelDistance = Math.Max(0, ActualWidth - ContentBorder.Padding.Left - ContentBorder.Padding.Right);
                }

                _startX = travelDistance;
                _endX = -Math.Max(0, MessageText.ActualWidth);
                // The step is one 320th of the window width, with a floor of 2.5; a 1280-DIP
                // window steps 4 DIPs, and any window under 800 DIPs steps 2.5.
                _pixelsPerTick = Math.Max(2.5, ActualWidth / 320.0);
                Canvas.SetLeft(MessageText, _startX);
                _timer.Start();
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        public void ScheduleHide()
        {
            StartAutoHideTimer();
        }

        public void ForceClose()
        {
            _allowClose = true;
            Close();
        }

        private void ApplyDynamicFontSize()
        {
            if (ActualWidth <= 0)
            {
                return;
            }

            var length = string.IsNullOrWhiteSpace(MessageText.Text) ? 0 : MessageText.Text.Trim().Length;
            // The base size is 2.8% of the window width, clamped to 24–44, then reduced for longer
            // text and floored at 20; a 1920-DIP window gives 53.76, capped to 44, and a
            // 30-character message scales that by 0.82 to 36.08.
            var preferredSize = Math.Min(Math.Max(24, ActualWidth * 0.028), 44);
            if (length > 40)
            {
                preferredSize *= 0.72;
            }
            else if (length > 24)
            {
                preferredSize *= 0.82;
            }
            else if (length > 14)
            {
                preferredSize *= 0.90;
            }

            MessageText.FontSize = Math.Max(20, preferredSize);
            // The canvas is 1.7 times the font size but at least 44 high, so 36.08 gives 61.34;
            // the window height becomes that plus the vertical padding.
            ScrollCanvas.Height = Math.Max(44, MessageText.FontSize * 1.7);
            Height = ContentBorder.Padding.Top + ContentBorder.Padding.Bottom + ScrollCanvas.Height;
        }

        private void ApplyScreenBounds()
        {
            var rect = ToWpfRect(System.Windows.Forms.Screen.FromPoint(ResolveTargetScreenPoint()).WorkingArea);
            Left = rect.Left;
            Top = rect.Top;
            Width = rect.Width;
            Height = 76;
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

            return System.Windows.Forms.Cursor.Position;
        }

        /// <summary>
        /// Same DIP conversion as for positioning; before the window first shows it has no
        /// presentation source, so the DPI fallback is used.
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

        private void Timer_Tick(object sender, EventArgs e)
        {
            _startX -= _pixelsPerTick;
            Canvas.SetLeft(MessageText, _startX);

            // The scroll ends once the text has left the canvas; the window itself stays shown
            // until ScheduleHide or a close request hides it.
            if (_startX <= _endX)
            {
                _timer.Stop();
            }
        }

        private void AutoHideTimer_Tick(object sender, EventArgs e)
        {
            _autoHideTimer.Stop();
            HideAndRestoreMainWindow();
        }

        private void StartAutoHideTimer()
        {
            // Stopping first makes each ScheduleHide call restart the countdown from the full
            // delay.
            _autoHideTimer.Stop();
            if (_hideDelayMs.HasValue && _hideDelayMs.Value > 0)
            {
                _autoHideTimer.Interval = TimeSpan.FromMilliseconds(_hideDelayMs.Value);
            }
            else
            {
                _autoHideTimer.Interval = TimeSpan.FromMilliseconds(2500);
            }

            _autoHideTimer.Start();
        }

        private void HideAndRestoreMainWindow()
        {
            // Topmost is cleared when the banner hides, and ShowMessage sets it again on the next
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
