/*
 * Extension methods that treat a Transform as a list container. They clear its children,
 * instantiate a prefab for each data item and pass each new component to a callback, and walk or
 * collect child components. Each method except the collector returns the same Transform, so calls
 * can be chained.
 */
using System;
using System.Collections.Generic;
using EntryPoint;
using UnityEngine;

namespace UI.Extensions
{
    public static class TransfromExtensions
    {
        /// <summary>
        /// Passes each child's GameObject to AppEntry.DestroyGameObject and keeps the Transform
        /// itself.
        /// </summary>
        public static Transform ClearContainer(this Transform transform)
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                AppEntry.DestroyGameObject(transform.GetChild(i).gameObject);
            }

            return transform;
        }
        
        /// <summary>
        /// The callback runs before the new object is parented, and SetParent with false keeps its
        /// local layout values rather than its world position.
        /// </summary>
        public static Transform AddToContainer<T, C>(
            this Transform transform,
            T data,
            GameObject prefab,
            Action<T, C> callback
        )
        {
            var obj = UnityEngine.Object.Instantiate(prefab);
            callback(data, obj.GetComponent<C>());
            obj.transform.SetParent(transform, false);

            return transform;
        }
        
        /// <summary>
        /// Works like AddToContainer for each item in list order, with a zero-based index as the
        /// third callback argument; an empty list adds nothing.
        /// </summary>
        public static Transform FillContainer<T, C>(
            this Transform transform,
            List<T> data,
            GameObject prefab,
            Action<T, C, int> callback
        )
        {
            var i = 0;
            foreach (var item in data)
            {
                var obj = UnityEngine.Object.Instantiate(prefab);
                callback(item, obj.GetComponent<C>(), i);
                obj.transform.SetParent(transform, false);
                i++;
            }
            return transform;
        }

		/// <summary>
		/// Passes every child's component T together with the child's index; a child without that
		/// component yields null.
		/// </summary>
		public static Transform ForEach<T>(this Transform transform, Action<T, int> callback)
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                callback(transform.GetChild(i).GetComponent<T>(), i);
            }

            return transform;
        }

		/// <summary>
		/// Stops at the first child whose callback returns true.
		/// </summary>
		public static Transform ForEach<T>(this Transform transform, Func<T, bool> callback)
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                if(callback(transform.GetChild(i).GetComponent<T>())) break;
            }

            return transform;
        }
		
		/// <summary>
		/// Skips any child without component T instead of passing null to the callback.
		/// </summary>
		public static Transform SafeForEach<T>(this Transform transform, Action<T> callback)
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var sub = transform.GetChild (i).GetComponent<T> ();
                if (sub == null) {
                    continue;
                }

                callback (sub);
            }

            return transform;
        }

        /// <summary>
        /// Collects the components in child order and leaves out any child that lacks one.
        /// </summary>
        public static List<T> GetChildrenComponents<T>(this Transform transform)
        {
            var components = new List<T>();

            transform.SafeForEach<T>(c => {
                components.Add(c);
            });

            return components;
        }
    }
}
