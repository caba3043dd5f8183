namespace TeachDesktop.Core.Announcements
{
    /// <summary>
    /// The window an announcement is shown in; the toast card is the default.
    /// </summary>
    public enum AnnouncementDisplayMode
    {
        Toast,
        ScrollBanner,
        FullScreen,
        InfoPopup
    }
}
