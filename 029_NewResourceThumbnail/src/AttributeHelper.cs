using System;
using System.Linq;

namespace NewResourceThumbnail
{
    public static class AttributeHelper
    {
        /// <summary>
        /// The first attribute of type T on the enum value's field, or null.
        /// </summary>
        public static T GetEnumAttribute<T>(Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            return field == null ? null : field.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }
    }
}
