// Stand-in for Prism's ParametersBase: the key/value store behind navigation and dialog
// parameters.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Common
{
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// A missing key gives null.
        /// </summary>
        public object this[string key] => entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return entries.Any(e => e.Key == key);
        }

        /// <summary>
        /// A missing key gives default(T).
        /// </summary>
        public T GetValue<T>(string key)
        {
            return ContainsKey(key) ? (T)this[key] : default;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
