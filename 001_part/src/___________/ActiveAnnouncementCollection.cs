using System.Collections.Generic;

namespace 破解会导致电脑无限重启
{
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
