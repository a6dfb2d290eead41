// Stand-in for the Unity engine, which is not rebuilt here: only the UnityEngine members that the
// event bus calls, and Object.Destroy, the host's part that lets a GameObject be destroyed.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Destroying a GameObject calls each attached component's OnDestroy, private included.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (var component in gameObject.components)
                {
                    var onDestroy = component.GetType().GetMethod("OnDestroy", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    onDestroy?.Invoke(component, null);
                }
            }
        }
    }

    public class MonoBehaviour : Object
    {
    }

    public class GameObject : Object
    {
        internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }
    }
}
