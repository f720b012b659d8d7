using UnityEngine;

namespace Player
{
    /// <summary>
    /// The prefabs that the game loads with Resources.Load, registered by path; each is built on its
    /// first load as a blank placeholder carrying the components, children, tags, layers and colliders
    /// that the code gets from it (one partial file a group).
    /// </summary>
    public static partial class Prefabs
    {
        public static void Register()
        {
            RegisterMenus();
            RegisterGame();
        }

        static partial void RegisterMenus();
        static partial void RegisterGame();
    }
}
