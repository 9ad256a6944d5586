using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// One live instance of T. Asking for it when there is none creates a GameObject named after T
    /// with a T added; a later instance destroys its own GameObject.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return s_instance;
            }
        }

        protected virtual void Awake()
        {
            if (s_instance == null)
            {
                s_instance = (T)this;
                Init();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        protected abstract void Init();

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
