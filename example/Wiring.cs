// Builds scene objects the way the engine's editor would have saved them: every unassigned public
// field of an engine object type gets a new object of that type, recursively up to a depth, and
// small helpers make the named buttons, texts and prefabs a scene uses.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Wiring
    {
        public static GameObject Child(Transform parent, string name)
        {
            // The new object is named and placed under the given parent.
            return new GameObject(name, parent);
        }

        public static T Add<T>(Transform parent, string name, int depth = 3) where T : Component
        {
            var go = Child(parent, name);
            // Transform and RectTransform are taken from the object's own transform rather than
            // added as a component. Any other type is added and then filled.
            var c = typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? (T)(object)go.transform : go.AddComponent<T>();
            Fill(c, depth);
            return c;
        }

        /// <summary>A prefab: an object kept out of the scene that Instantiate copies.</summary>
        public static T Prefab<T>(string name, int depth = 3) where T : Component
        {
            var go = new GameObject(name).AsPrefab();
            var c = typeof(T) == typeof(Transform) ? (T)(object)go.transform : go.AddComponent<T>();
            Fill(c, depth);
            return c;
        }

        public static Button Button(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            var b = Child(parent, name).AddComponent<Button>();
            // With a null handler no listener is added. The "Label" child shows the button's name
            // as its text.
            if (onClick != null) b.onClick.AddListener(onClick);
            Child(b.transform, "Label").AddComponent<Text>().text = name;
            return b;
        }

        public static Text Label(Transform parent, string name, string text)
        {
            var t = Child(parent, name).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>Gives each unassigned public field of an engine object type a new object.</summary>
        public static void Fill(Component c, int depth)
        {
            // Filling stops at depth 0. Components defined in the engine's own assembly, the one
            // GameObject is in, are never filled.
            if (depth <= 0 || c.GetType().Assembly == typeof(GameObject).Assembly) return;
            foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // ReferenceEquals skips the engine's overloaded equality. Only a field holding no
                // reference at all counts as empty, and a destroyed object is left in place.
                if (!ReferenceEquals(f.GetValue(c), null)) continue;
                // A leading "m_" is dropped from the name, so m_header becomes "header".
                string name = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
                var t = f.FieldType;
                if (t.IsArray)
                {
                    var e = t.GetElementType();
                    if (e == typeof(Color))
                        f.SetValue(c, Enumerable.Range(0, 6).Select(i => new Color(1, 1f - i / 6f, 0)).ToArray());
                    else if (typeof(UnityEngine.Object).IsAssignableFrom(e))
                    {
                        // An object array gets four elements named with their index, for example
                        // arSlots0 to arSlots3, each made at the same depth.
                        var arr = Array.CreateInstance(e, 4);
                        for (int i = 0; i < 4; i++) arr.SetValue(Make(c.transform, e, name + i, depth), i);
                        f.SetValue(c, arr);
                    }
                }
                else if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t))
                    f.SetValue(c, Activator.CreateInstance(t));
                else if (typeof(UnityEngine.Object).IsAssignableFrom(t))
                    f.SetValue(c, Make(c.transform, t, name, depth));
            }
        }

        static object Make(Transform parent, Type t, string name, int depth)
        {
            // Sprites, clips and materials are made on their own, not under the parent. Only a
            // concrete component gets a child object and is filled one level shallower. Any other
            // type gets null, which leaves the field empty.
            if (t == typeof(Sprite)) return Sprite.Create(name);
            if (t == typeof(AudioClip)) return new AudioClip { name = name };
            if (t == typeof(Material)) return new Material { name = name };
            if (t == typeof(GameObject)) return Child(parent, name);
            if (t == typeof(Transform) || t == typeof(RectTransform)) return Child(parent, name).transform;
            if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
            {
                var comp = Child(parent, name).AddComponent(t);
                Fill(comp, depth - 1);
                return comp;
            }
            return null;
        }
    }
}
