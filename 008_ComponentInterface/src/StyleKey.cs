/*
 * Pairs a group type with a style name as a comparable key, built either directly or from an
 * event's type and style.
 */
using System;

namespace ComponentInterface
{
    public class StyleKey  :IComparable<StyleKey>
    {
        private GroupUIType _m;
        public GroupUIType CtrlType
        {
            get { return _m; }
            set { _m = value; }
        }

        private string mStyle = string.Empty;
        public string Style
        {
            get { return mStyle; }
            set { mStyle = value; }
        }

        /// <summary>
        /// Orders by group type first and then by style, using String.CompareTo, which is
        /// culture-sensitive.
        /// </summary>
        public int CompareTo(StyleKey other)
        {
            if (_m != other._m)
                return _m.CompareTo(other._m);
            return mStyle.CompareTo(other.mStyle);
        }
        public static StyleKey Create(GroupUIType g, string s)
        {
            StyleKey key = new StyleKey();
            key._m = g;
            key.mStyle = s;
            return key;
        }

        public static StyleKey GetStyle(EventInfo evt)
        {
            StyleKey key = new StyleKey();
            key._m = evt.Type;
            key.mStyle = evt.Style;
            return key;
        }

        /// <summary>
        /// True when the type is the enum's default value or the style is null or empty.
        /// </summary>
        public  bool IsEmpty
        {
            get
            {
                return _m == default(GroupUIType) || string.IsNullOrEmpty(mStyle);
            }
        }
    }
}
