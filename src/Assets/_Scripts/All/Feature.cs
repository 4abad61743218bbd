using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Scripts.All
{
    /// <summary>
    /// Small helpers shared by the game: delayed calls run as coroutines, and extensions for
    /// vectors and collections.
    /// </summary>
    public static class Feature
    {
        /// <summary>
        /// Hosts the coroutines of the static Invoke calls. It survives scene loads, and a new one
        /// is made if it was destroyed.
        /// </summary>
        private class Host : MonoBehaviour
        {
        }

        private static Host _host;

        /// <summary>
        /// Calls action after delay seconds of game time.
        /// </summary>
        public static void Invoke(float delay, Action action)
        {
            Invoke(new WaitForSeconds(delay), action);
        }

        /// <summary>
        /// Calls action once the yield instruction is done; null waits for the next frame.
        /// </summary>
        public static void Invoke(YieldInstruction wait, Action action)
        {
            if (!_host)
            {
                _host = new GameObject("Feature").AddComponent<Host>();
                UnityEngine.Object.DontDestroyOnLoad(_host.gameObject);
            }
            _host.StartCoroutine(_Invoke(wait, action));
        }

        /// <summary>
        /// Calls action after delay seconds on this component, so the call is dropped if the
        /// component is disabled or destroyed first.
        /// </summary>
        public static void Invoke(this MonoBehaviour behaviour, float delay, Action action)
        {
            behaviour.StartCoroutine(_Invoke(new WaitForSeconds(delay), action));
        }

        private static IEnumerator _Invoke(YieldInstruction wait, Action action)
        {
            yield return wait;
            action();
        }

        /// <summary>
        /// Runs action on root and then on every transform below it, depth first.
        /// </summary>
        public static void RecursivelyAction(Transform root, Action<Transform> action)
        {
            action(root);
            for (var i = 0; i < root.childCount; i++)
            {
                RecursivelyAction(root.GetChild(i), action);
            }
        }

        /// <summary>
        /// Multiplies each axis by its own factor: (2, 3, 4).Mask(1, 0, 1) is (2, 0, 4).
        /// </summary>
        public static Vector3 Mask(this Vector3 vector, float x, float y, float z)
        {
            return new Vector3(vector.x * x, vector.y * y, vector.z * z);
        }

        public static Vector3 Mask(this Vector3 vector, Vector3 mask)
        {
            return vector.Mask(mask.x, mask.y, mask.z);
        }

        /// <summary>
        /// A random element of the list, or the default value (null) when it is empty.
        /// </summary>
        public static T Some<T>(this IList<T> list)
        {
            return list.Count == 0 ? default(T) : list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Every element except those given: {0, 1}.Distinct(0) is {1}.
        /// </summary>
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, params T[] except)
        {
            return source.Where(item => !except.Contains(item));
        }
    }
}
