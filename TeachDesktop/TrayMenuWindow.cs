/*
 * A pop-up menu window that binds to itself. It shows the user's name and email with fallback
 * text, two toggles for start-up behaviour, and menu commands that it passes on to
 * LauncherApplication. ShowAtCursor places the menu above and to the left of the cursor, then
 * keeps it inside the screen's working area. When the window loses activation, it waits briefly
 * and closes only if it is neither active nor under the cursor. isClosing makes closing happen
 * only once. Toggle changes are saved at once; if saving fails, a warning is shown and the stored
 * value is read back.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace TeachDesktop
{
    public sealed partial class TrayMenuWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly LauncherApplication launcherApplication;
        private readonly UserAccount user;
        private readonly StartupSettings startupSettings = new StartupSettings();
        private readonly LauncherSettings launcherPreferences = new LauncherSettings();
        /// <summary>
        /// Backing fields are loaded in the constructor before DataContext is assigned, so the
        /// first binding pass reads the stored values without PropertyChanged being raised.
        /// </summary>
        private bool isStartupEnabled;
        private bool isHideLauncherOnStartupEnabled;
        /// <summary>
        /// Set by CloseMenu, before Close, and never cleared; it stops the deactivation path from
        /// starting a second close.
        /// </summary>
        private bool isClosing;

        public TrayMenuWindow(LauncherApplication launcherApplication)
        {
            this.launcherApplication = launcherApplication;
            user = new AccountService().LoadUser();
            isStartupEnabled = startupSettings.IsEnabled();
            isHideLauncherOnStartupEnabled = launcherPreferences.LoadHideOnStartup();
            InitializeComponent();
            DataContext = this;
            Deactivated += OnWindowDeactivated;
        }

        public BitmapSource HeaderIcon
        {
            // Evaluated on every read; nothing is cached here.
            get { return IconProvider.GetBannerImage(); }
        }

        public string UserDisplayName
        {
            get
            {
                // A null user, or a blank name, falls back to fixed text; UserSubtitle does the
                // same with the email.
                return !string.IsNullOrWhiteSpace(user?.Name)
                    ? user.Name
                    : "拨客 AI 会员用户";
            }
        }

        public string UserSubtitle
        {
            get
            {
                return !string.IsNullOrWhiteSpace(user?.Email)
                    ? user.Email
                    : "已登录";
            }
        }

        public bool IsStartupEnabled
        {
            get { return isStartupEnabled; }
            set
            {
                // The equality guard skips notification when nothing changed, for example when the
                // catch blocks reload a value equal to the current one.
                if (isStartupEnabled == value)
                {
                    return;
                }

                isStartupEnabled = value;
                RaisePropertyChanged(nameof(IsStartupEnabled));
            }
        }

        public bool IsHideLauncherOnStartupEnabled
        {
            get { return isHideLauncherOnStartupEnabled; }
            set
            {
                if (isHideLauncherOnStartupEnabled == value)
                {
                    return;
                }

                isHideLauncherOnStartupEnabled = value;
                RaisePropertyChanged(nameof(IsHideLauncherOnStartupEnabled));
            }
        }

        /// <summary>
        /// Converts the cursor position and the work area from device pixels to DIPs with one DPI
        /// factor. Show and UpdateLayout must come first so that ActualWidth and ActualHeight are
        /// measured before placement. For example, a cursor at (1900, 1060) with scale 1.5 gives
        /// (1266.7, 706.7); a 300 by 400 menu then gets Left 976.7 and Top 316.7.
        /// </summary>
        public void ShowAtCursor()
        {
            System.Drawing.Point cursor = Forms.Cursor.Position;
            double scale = GetDpiScale();
            Rectangle workArea = Forms.Screen.FromPoint(cursor).WorkingArea;

            double cursorX = cursor.X / scale;
            double cursorY = cursor.Y / scale;
            double areaLeft = workArea.Left / scale;
            double areaTop = workArea.Top / scale;
            double areaRight = workArea.Right / scale;
            double areaBottom = workArea.Bottom / scale;

            Show();
            UpdateLayout();

            Left = cursorX - ActualWidth + 10;
            Top = cursorY - ActualHeight + 10;

            if (Left < areaLeft + 8)
            {
                Left = areaLeft + 8;
            }

            // When there is no room above, the menu flips to just below the cursor rather than
            // being pinned to the top edge; the bottom check can then pull it back up.
            if (Top < areaTop + 8)
            {
                Top = cursorY + 8;
            }

            // The right-edge check runs after the left one, so a menu wider than the work area
            // ends up aligned to the right side.
            if (Left + ActualWidth > areaRight - 8)
            {
                Left = areaRight - ActualWidth - 8;
            }

            if (Top + ActualHeight > areaBottom - 8)
            {
                Top = areaBottom - ActualHeight - 8;
            }

            AppLog.Info($"拨客设置窗口已经打开。Left：{Left}，Top：{Top}，Width：{ActualWidth}，Height：{ActualHeight}");
            Activate();
        }

        private static double GetDpiScale()
        {
            // The desktop's graphics context gives the horizontal system DPI, and this is used for
            // both axes; 144 DPI gives 1.5.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX / 96d;
            }
        }

        private void OnOpenLauncherClick(object sender, RoutedEventArgs e)
        {
            // Each command closes the menu first, so the window is gone before the application
            // opens the next UI.
            CloseMenu();
            launcherApplication.ShowLauncher();
        }

        private void OnAccountClick(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            launcherApplication.OpenAccount();
        }

        private void OnSettingsClick(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            launcherApplication.OpenSettings();
        }

        private void OnStartupOptionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isEnabled = IsStartupEnabled;
                startupSettings.SetEnabled(isEnabled);
                AppLog.Info("开机自动启动已经修改。IsEnabled：" + isEnabled);
            }
            catch (Exception ex)
            {
                AppLog.Error("修改开机自动启动设置失败。", ex);
                System.Windows.MessageBox.Show("修改开机自动启动设置失败，请稍后重试。", "拨客", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Reads back the stored state; if it differs from the toggle, PropertyChanged
                // flips the bound control back.
                IsStartupEnabled = startupSettings.IsEnabled();
            }
        }

        private void OnHideLauncherOptionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isEnabled = IsHideLauncherOnStartupEnabled;
                launcherPreferences.SaveHideOnStartup(isEnabled);
                AppLog.Info("启用自动运行拨客时隐藏主窗口已经修改。IsEnabled：" + isEnabled);
            }
            catch (Exception ex)
            {
                AppLog.Error("修改启用自动运行拨客时隐藏主窗口设置失败。", ex);
                System.Windows.MessageBox.Show("保存设置失败，请稍后重试。", "拨客", MessageBoxButton.OK, MessageBoxImage.Warning);
                IsHideLauncherOnStartupEnabled = launcherPreferences.LoadHideOnStartup();
            }
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            CloseMenu();
            launcherApplication.Exit();
        }

        /// <summary>
        /// An async void handler, so every exception is caught here. The 120 ms wait and the
        /// Background-priority dispatch let pending input and activation settle before
        /// CloseIfInactive checks the state again.
        /// </summary>
        private async void OnWindowDeactivated(object sender, EventArgs e)
        {
            if (isClosing)
            {
                return;
            }

            try
            {
                await Task.Delay(120);
                await Dispatcher.InvokeAsync(CloseIfInactive, DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                AppLog.Error("关闭拨客设置流程窗口失败。", ex);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }

            handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private void CloseMenu()
        {
            // Skips a window that is already closing or not loaded, so repeated commands or a
            // delayed deactivation do not call Close again.
            if (isClosing || !IsLoaded)
            {
                return;
            }

            isClosing = true;
            // Closing deactivates the window; detaching the handler first keeps that from
            // scheduling another close.
            Deactivated -= OnWindowDeactivated;
            Close();
        }
        private bool IsCursorOverWindow()
        {
            try
            {
                System.Drawing.Point cursor = Forms.Cursor.Position;
                // Both Cursor.Position and PointFromScreen use device pixels. PointFromScreen
                // throws when the window has no presentation source, and that case is reported as
                // "not over".
                System.Windows.Point local = PointFromScreen(new System.Windows.Point(cursor.X, cursor.Y));
                return local.X >= 0 && local.Y >= 0 && local.X <= ActualWidth && local.Y <= ActualHeight;
            }
            catch (Exception ex)
            {
                AppLog.Error("判断鼠标是否位于拨客设置窗口内失败。", ex);
                return false;
            }
        }
        private void CloseIfInactive()
        {
            // Checks again because a menu command may have closed the window during the
            // deactivation delay.
            if (isClosing || !IsLoaded)
            {
                return;
            }

            bool active = IsActive;
            bool over = IsCursorOverWindow();
            // The menu stays open while it is focused again or the pointer is still over it, such
            // as a click inside that briefly took focus away.
            if (active || over)
            {
                AppLog.Info("拨客设置窗口 Deactivated 时仍然处于激活或鼠标悬浮状态，保持打开。Active：" + active + "，Over：" + over);
                return;
            }

            CloseMenu();
        }
    }
}
