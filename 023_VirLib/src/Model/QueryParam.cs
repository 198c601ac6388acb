/*
 * Collects query conditions as lists of string key/value pairs, with one list each for equality,
 * greater-than, less-than, grouping and ordering, plus a single pair for a count. Each list is
 * created along with the object and exposed through a get-only property, so callers add conditions
 * to the returned list rather than replacing it.
 */
using System.Collections.Generic;

namespace VirLib.Model
{
    public class QueryParam
    {
        private List<KeyValuePair<string, string>> _equalParam = new List<KeyValuePair<string, string>>();

        public List<KeyValuePair<string, string>> EqualParam
        {
            get { return _equalParam; }
        }

        private List<KeyValuePair<string, string>> _greaterParam = new List<KeyValuePair<string, string>>();

        public List<KeyValuePair<string, string>> GreaterParam
        {
            get { return _greaterParam; }
        }
        private List<KeyValuePair<string, string>> _lessParam = new List<KeyValuePair<string, string>>();

        public List<KeyValuePair<string, string>> LessParam
        {
            get { return _lessParam; }
        }

        private List<KeyValuePair<string, string>> _groupParam = new List<KeyValuePair<string, string>>();

        public List<KeyValuePair<string, string>> GroupParam
        {
            get { return _groupParam; }
        }

        private List<KeyValuePair<string, string>> _orderParam = new List<KeyValuePair<string, string>>();

        public List<KeyValuePair<string, string>> OrderParam
        {
            get { return _orderParam; }
        }

        /// <summary>
        /// Starts as the default pair, whose key and value are both null, until a caller assigns
        /// one.
        /// </summary>
        private KeyValuePair<string, string> _countParam = new KeyValuePair<string,string>();

        public KeyValuePair<string, string> CountParam
        {
            get { return _countParam; }
            set { _countParam = value; }
        }
    }
}
