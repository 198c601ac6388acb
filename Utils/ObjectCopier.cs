using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Utils
{
    /// <summary>
    /// Deep copies of [Serializable] objects through binary serialization.
    /// </summary>
    public static class ObjectCopier
    {
        public static T Clone<T>(T source)
        {
            if (ReferenceEquals(source, null))
                return default(T);
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
