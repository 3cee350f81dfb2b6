using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// Hands out the configuration components (such as CrossPromoConfig) that sit on its object or
    /// below it on the managers prefab.
    /// </summary>
    public class ConfigManager : Singleton<ConfigManager>
    {
        /// <summary>
        /// Returns null when no config of that type is there.
        /// </summary>
        public T GetConfig<T>() where T : Component
        {
            return GetComponentInChildren<T>();
        }
    }
}
