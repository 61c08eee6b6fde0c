using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace APICommon.Common
{
    public static class ObjectCopier
    {
        /// <summary>
        /// Perform a deep copy of the object via serialization.
        /// </summary>
        /// <typeparam name="T">The type of object being copied.</typeparam>
        /// <param name="source">The object instance to copy.</param>
        /// <returns>A deep copy of the object, or null if the original object was null</returns>
        public static T Clone<T>(T source)
        {
            if (!typeof(T).IsSerializable) 
                throw new ArgumentException("The type must be serializable", "source");

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null)) {
                return default(T);
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream) 
            {
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }

        public static T CloneViaXml<T>(T source)
        {
            if (!typeof(T).IsSerializable) 
                throw new ArgumentException("The type must be serializable", "source");

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            string xml = SerializerHelper.SerializeToXml(source);

            return SerializerHelper.DeserializeFromXml<T>(xml);
        }
    }
}
