using System.Collections.Generic;

namespace TeachDesktop
{
    /// <summary>
    /// AnnouncementService sets RequiresLogin true only together with an empty Items list.
    /// </summary>
    public sealed class ActiveAnnouncementCollection
    {
        public ActiveAnnouncementCollection(IReadOnlyList<AnnouncementItem> items, bool requiresLogin)
        {
            Items = items;
            RequiresLogin = requiresLogin;
        }

        public IReadOnlyList<AnnouncementItem> Items { get; }

        public bool RequiresLogin { get; }
    }
}
