/*
 * An on-screen stick. Each stick publishes its value under its name: x and y the deflection
 * (or a screen position when w is negative), z above 0.9 while it fires.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Joystick
{
    public class Joystick : MonoBehaviour
    {
        static readonly Dictionary<string, Vector4> s_values = new Dictionary<string, Vector4>();

        public string m_name;

        public static Vector4 GetValue(string name)
        {
            Vector4 v;
            return s_values.TryGetValue(name, out v) ? v : Vector4.zero;
        }

        public static void SetValue(string name, Vector4 value)
        {
            s_values[name] = value;
        }

        /// <summary>Sets this stick's value, as a touch on it does.</summary>
        public void Touch(Vector4 value)
        {
            SetValue(m_name, value);
        }

        void OnDisable()
        {
            SetValue(m_name, Vector4.zero);
        }
    }
}
