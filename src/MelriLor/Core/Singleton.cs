using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// Base for components the game keeps one of. Instance is the one already in the scene, or,
    /// when there is none, a new GameObject named after T holding a new one.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so it is looked up again.
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<T>();
                    if (m_instance == null)
                    {
                        GameObject singletonObject = new GameObject(typeof(T).Name);
                        m_instance = singletonObject.AddComponent<T>();
                    }
                }
                return m_instance;
            }
        }
    }
}
