/*
 * Hosts a WebView2 page in a window that hides rather than closes until CloseForExit, and that
 * remembers its position and size. ShowPage stores the requested URL; it navigates at once only if
 * the browser control is ready. If the control is not ready, the Loaded handler checks the
 * network, initializes WebView2 and then loads the stored URL. ApplyScreenPlacement converts a
 * device-pixel work area to DIPs and either restores the saved bounds, clamped to that area, or
 * centres a default size. Placement is saved on every close attempt while the window is in the
 * normal state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Microsoft.Web.WebView2.Core;
using TeachDesktop.Core.Layout;

namespace TeachDesktop
{
    /// <summary>
    /// Hosts a web page in WebView2 and keeps the window placement between sessions.
    /// </summary>
    public sealed partial class WebHostWindow : Window
    {
        /// <summary>
        /// Read once from app settings, with a fixed fallback, and opened by the repair button.
        /// </summary>
        private readonly string helpUrl;

        /// <summary>
        /// Becomes true only after WebView2 initialization and its settings succeed; until then
        /// navigation requests are only stored in pageUrl.
        /// </summary>
        private bool webViewReady;

        private bool allowClose;

        /// <summary>
        /// The last requested URL, kept so that a request made before initialization can be
        /// navigated once the control is ready.
        /// </summary>
        private string pageUrl;

        private readonly NetworkProbe networkProbe = new NetworkProbe();

        private readonly PlacementStore placementStore = new PlacementStore();

        public WebHostWindow()
        {
            InitializeComponent();
            helpUrl = System.Configuration.ConfigurationManager.AppSettings[StringResolver.Resolve(873962295)] ?? StringResolver.Resolve(873962269);
            AppLog.Info(StringResolver.Resolve(873962341));
            Loaded += OnWindowLoaded;
            Closing += OnWindowClosing;
        }

        public void ShowPage(string url, string title)
        {
            // Stored even when the control is not ready, so that OnWindowLoaded can navigate to it
            // later.
            pageUrl = url;
            Title = (string.IsNullOrWhiteSpace(title) ? StringResolver.Resolve(873962308) : title);
            AppLog.Info(StringResolver.Resolve(873962167) + Title + StringResolver.Resolve(873962129) + url + StringResolver.Resolve(873962117) + webViewReady);
            if (webViewReady && WebView.CoreWebView2 != null)
            {
                WebView.CoreWebView2.Navigate(url);
            }
        }

        public void ApplyScreenPlacement(ScreenWorkArea workArea)
        {
            ScreenWorkArea screenArea = ToDeviceIndependent(workArea);
            SavedPlacement savedState = placementStore.Load();
            WindowPlacement placement = CalculatePlacement(screenArea, savedState);
            // The minimum is 960×640 unless the work area is smaller, in which case the whole area
            // is the minimum.
            MinWidth = System.Math.Min(960.0, screenArea.Width);
            MinHeight = System.Math.Min(640.0, screenArea.Height);
            Left = placement.Left;
            Top = placement.Top;
            Width = placement.Width;
            Height = placement.Height;
            AppLog.Info(StringResolver.Resolve(873962225) + workArea.Left + StringResolver.Resolve(873962176) + workArea.Top + StringResolver.Resolve(873962176) + workArea.Width + StringResolver.Resolve(873962176) + workArea.Height + StringResolver.Resolve(873962040) + screenArea.Left + StringResolver.Resolve(873962176) + screenArea.Top + StringResolver.Resolve(873962176) + screenArea.Width + StringResolver.Resolve(873962176) + screenArea.Height + StringResolver.Resolve(873962018) + Left + StringResolver.Resolve(873962176) + Top + StringResolver.Resolve(873962176) + Width + StringResolver.Resolve(873962176) + Height + StringResolver.Resolve(873962002));
        }

        public void CloseForExit()
        {
            // Saving here is followed by another save in OnWindowClosing, which the Close call
            // triggers.
            SaveWindowPlacement();
            allowClose = true;
            Close();
        }

        private async void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            AppLog.Info(StringResolver.Resolve(873962804) + webViewReady);
            // If the control was already initialized, this handler only reloads the stored page.
            if (webViewReady)
            {
                if (!string.IsNullOrWhiteSpace(pageUrl) && WebView.CoreWebView2 != null)
                {
                    AppLog.Info(StringResolver.Resolve(873962763));
                    WebView.CoreWebView2.Navigate(pageUrl);
                }
                return;
            }

            string probeResult;
            // When no network is found, the status panel is shown and WebView2 is never created,
            // so webViewReady stays false.
            if (!networkProbe.IsNetworkAvailable(out probeResult))
            {
                AppLog.Info(StringResolver.Resolve(873962684));
                StatusText.Text = StringResolver.Resolve(873962638);
                StatusGrid.Visibility = Visibility.Visible;
                return;
            }
            StatusText.Text = StringResolver.Resolve(873962545) + probeResult;
            AppLog.Info(StringResolver.Resolve(873962518) + probeResult);

            try
            {
                CoreWebView2Environment environment = await WebViewRuntime.CreateEnvironmentAsync();
                WebView.Visibility = Visibility.Visible;
                // The settings below can be applied only after this await, because CoreWebView2 is
                // null until initialization completes.
                await WebView.EnsureCoreWebView2Async(environment);
                WebView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;
                WebView.CoreWebView2.Settings.AreDevToolsEnabled = true;
                WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                WebView.CoreWebView2.Settings.IsZoomControlEnabled = true;
                WebViewExtensions.ApplyUserAgent(WebView.CoreWebView2);
                // Set only after every setting above has succeeded; a failure in any of them
                // leaves the window in the error state with the flag still false.
                webViewReady = true;
                AppLog.Info(StringResolver.Resolve(873962609));
                if (!string.IsNullOrWhiteSpace(pageUrl))
                {
                    AppLog.Info(StringResolver.Resolve(873962567));
                    WebView.CoreWebView2.Navigate(pageUrl);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(StringResolver.Resolve(873962384), ex);
                StatusText.Text = StringResolver.Resolve(873962460) + ex.Message;
                StatusGrid.Visibility = Visibility.Visible;
                WebView.Visibility = Visibility.Collapsed;
            }
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // Placement is saved before deciding whether to cancel, so a hide still records where
            // the window was.
            SaveWindowPlacement();
            if (allowClose)
            {
                AppLog.Info(StringResolver.Resolve(873961994));
                return;
            }
            // Cancelling the close and hiding the window keeps the instance and its initialized
            // browser for the next ShowPage.
            e.Cancel = true;
            Hide();
            AppLog.Info(StringResolver.Resolve(873962073));
        }

        private void OnRepairButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = helpUrl;
            // UseShellExecute lets the shell open the help URL with its registered handler instead
            // of treating it as an executable path.
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }

        private WindowPlacement CalculatePlacement(ScreenWorkArea area, SavedPlacement saved)
        {
            // Saved bounds are clamped into the current area: the size is clamped between the
            // minimum and the area size, and then the position is clamped so the window stays
            // fully inside.
            if (saved != null)
            {
                double width = Clamp(saved.Width, System.Math.Min(960.0, area.Width), area.Width);
                double height = Clamp(saved.Height, System.Math.Min(640.0, area.Height), area.Height);
                double left = Clamp(saved.Left, area.Left, area.Left + area.Width - width);
                double top = Clamp(saved.Top, area.Top, area.Top + area.Height - height);
                return new WindowPlacement(left, top, width, height);
            }

            // With no saved state, the default is 80% of the area capped at 1280×860 and raised to
            // the minimum. For example, a 1536×816 area gives 1228.8×652.8 at offset (153.6,
            // 81.6).
            double defaultWidth = System.Math.Min(1280.0, area.Width * 0.8);
            double defaultHeight = System.Math.Min(860.0, area.Height * 0.8);
            defaultWidth = System.Math.Max(System.Math.Min(960.0, area.Width), defaultWidth);
            defaultHeight = System.Math.Max(System.Math.Min(640.0, area.Height), defaultHeight);
            defaultWidth = System.Math.Min(defaultWidth, area.Width);
            defaultHeight = System.Math.Min(defaultHeight, area.Height);
            double defaultLeft = area.Left + (area.Width - defaultWidth) / 2.0;
            double defaultTop = area.Top + (area.Height - defaultHeight) / 2.0;
            return new WindowPlacement(defaultLeft, defaultTop, defaultWidth, defaultHeight);
        }

        private ScreenWorkArea ToDeviceIndependent(ScreenWorkArea area)
        {
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            // Uses the window's own transform when it has a presentation source, which covers
            // per-monitor scaling. Otherwise it divides by the DPI scale reported for the window.
            if (presentationSource?.CompositionTarget != null)
            {
                Matrix transformFromDevice = presentationSource.CompositionTarget.TransformFromDevice;
                System.Windows.Point topLeft = transformFromDevice.Transform(new System.Windows.Point(area.Left, area.Top));
                System.Windows.Point bottomRight = transformFromDevice.Transform(new System.Windows.Point(area.Left + area.Width, area.Top + area.Height));
                // The width and height come from the converted corners, so any scale difference
                // between the axes is applied to the size as well.
                return new ScreenWorkArea(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            }

            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            return new ScreenWorkArea(area.Left / dpi.DpiScaleX, area.Top / dpi.DpiScaleY, area.Width / dpi.DpiScaleX, area.Height / dpi.DpiScaleY);
        }

        private void SaveWindowPlacement()
        {
            // Only normal-state bounds with a positive size are stored.
            if (WindowState == WindowState.Normal && Width > 0.0 && Height > 0.0)
            {
                placementStore.Save(Left, Top, Width, Height);
            }
        }

        /// <summary>
        /// When the range is inverted, for example when an area is narrower than the minimum size,
        /// the minimum wins.
        /// </summary>
        private static double Clamp(double value, double minimum, double maximum)
        {
            if (maximum < minimum)
            {
                return minimum;
            }
            if (value < minimum)
            {
                return minimum;
            }
            if (!(value > maximum))
            {
                return value;
            }
            return maximum;
        }
    }
}
