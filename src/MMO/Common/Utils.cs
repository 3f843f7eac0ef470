/*
 * A name-to-value table as the servers send it, and the password hash sent at login.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace MMO.Common.Utils
{
    public class Table
    {
        readonly Hashtable m_values;

        public Table(Hashtable values)
        {
            m_values = values ?? new Hashtable();
        }

        public object this[string key]
        {
            get { return m_values[key]; }
            set { m_values[key] = value; }
        }

        public bool Has(string key) { return m_values.ContainsKey(key); }
    }

    public static class StringExtensions
    {
        /// <summary>Lower-case hex SHA-256 of the UTF-8 text: the password never leaves in plain.</summary>
        public static string Hash(this string text)
        {
            using (var sha = SHA256.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
