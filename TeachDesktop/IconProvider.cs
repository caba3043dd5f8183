using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// The popup's header image. The art is not part of this source: a blank placeholder.
/// </summary>
public static class IconProvider
{
    public static BitmapSource GetBannerImage()
    {
        return BitmapSource.Create(32, 32, 96, 96, PixelFormats.Bgra32, null, new byte[32 * 32 * 4], 32 * 4);
    }
}
