/*
 * Converts objects to and from two formats: BinaryFormatter bytes, written to a file or carried as
 * Base64 text, and XmlSerializer XML, returned as a string or as UTF-8 bytes. Failures are handled
 * differently per method: the file writer lets exceptions propagate, the other binary methods log
 * and return null or default(T), SerializeToXml logs and returns null, and DeserializeFromXml logs
 * and rethrows. XML is scrubbed by RemoveInvalidXmlContent before it is deserialized.
 * ObjectCopier.CloneViaXml chains SerializeToXml into DeserializeFromXml to make deep copies.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using APICommon;
using APICommon.Common;
using log4net;

namespace APICommon.Common
{
    public static class SerializerHelper
    {
        /// <summary>
        /// Logger named after SerializerHelper's own type, found by reflection on the static
        /// initializer's method.
        /// </summary>
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Writes the binary form to the file, creating it or truncating an existing one; errors
        /// reach the caller, and the finally block closes the stream either way.
        /// </summary>
        public static void Serialize(string filename, object objectToSerialize)
        {
            if(objectToSerialize == null)
            {
                throw new ArgumentNullException("objectToSerialize cannot be null");
            }

            Stream stream = null;
            try
            {
                stream = File.Open(filename, FileMode.Create);
                var bFormatter = new BinaryFormatter();
                bFormatter.Serialize(stream, objectToSerialize);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Returns the BinaryFormatter bytes as Base64 text, which DeserializeFromString reverses.
        /// A null argument throws, but a serialization failure is logged and yields null.
        /// </summary>
        public static string SerializeToString(object objectToSerialize)
        {
            if (objectToSerialize == null)
            {
                throw new ArgumentNullException("objectToSerialize cannot be null");
            }

            try
            {
                var memStream = new MemoryStream();
                var binFormatter = new BinaryFormatter();
                binFormatter.Serialize(memStream, objectToSerialize);
                memStream.Flush();

                return Convert.ToBase64String(memStream.ToArray());
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed binary serializing [" + ErrorHandler.ExtractExceptionInfo(ex, false) + "]");
            }

            return null;
        }

        /// <summary>
        /// Reads one binary object from an existing file. A missing file, bad data or a result of
        /// another type is logged and turns into default(T), so a null or default return is the
        /// only sign of failure.
        /// </summary>
        public static T Deserialize<T>(string filename)
        {
            var objectToBeDeserialized = default(T);
            Stream stream = null;
            try
            {
                stream = File.Open(filename, FileMode.Open);
                var bFormatter = new BinaryFormatter();

                objectToBeDeserialized = (T)bFormatter.Deserialize(stream);
            }
            catch (Exception e)
            {
                LogWriter.Error(string.Format("Failed deserialising [{0}]", e.Message));
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return objectToBeDeserialized;
        }

        /// <summary>
        /// Reverses SerializeToString by decoding the Base64 text and then deserializing it. Null
        /// or non-Base64 input, like any deserialization or cast failure, is logged and returns
        /// default(T).
        /// </summary>
        public static T DeserializeFromString<T>(string stringToDeserialize)
        {
            var objectToBeDeserialized = default(T);
            try
            {
                var memStream = new MemoryStream(Convert.FromBase64String(stringToDeserialize));
                var binFormatter = new BinaryFormatter();

                objectToBeDeserialized = (T)binFormatter.Deserialize(memStream);
            }
            catch (Exception ex)
            {
                LogWriter.Error("Failed binary deserializing [" + ErrorHandler.ExtractExceptionInfo(ex, false) + "]");
            }

            return objectToBeDeserialized;
        }

        /// <summary>
        /// Serializes the given value to XML string.
        /// </summary>
        /// <typeparam name="T">Type of the given object</typeparam>
        /// <param name="value">Object to be serialized</param>
        /// <returns>XML serialization of the object</returns>
        public static string SerializeToXml<T>(T value)
        {
            // A null value is only warned about and is still handed to the serializer.
            if (value != null)
            {
                LogWriter.Debug("Serializing object [" + (value.GetType() != null ? value.GetType().ToString() : "Unknown Type") + "] to XML");
            }
            else
            {
                LogWriter.Warn("Attempt to serialize null object to XML");
            }

            var stringWriter = new StringWriter();
            // Built from the static type T and outside the try, so a type XmlSerializer rejects
            // throws to the caller instead of returning null.
            var xmlSerializer = new XmlSerializer(typeof(T));

            try
            {
                xmlSerializer.Serialize(stringWriter, value);
                return stringWriter.ToString();
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(exception, "Failed serializing object", true));
            }

            return null;
        }

        /// <summary>
        /// The XML serialization of the value, as UTF-8 bytes.
        /// </summary>
        public static byte[] SerializeToByteArray<T>(T value)
        {
            // A failed serialization makes SerializeToXml return null, which Encoding.GetBytes
            // rejects with ArgumentNullException.
            return Encoding.UTF8.GetBytes(SerializeToXml(value));
        }

        /// <summary>
        /// The XML serialization of the object as its own runtime type, as UTF-8 bytes.
        /// </summary>
        public static byte[] SerializeObjectToByteArray(object value)
        {
            using (var stringWriter = new StringWriter())
            {
                // Uses the runtime type so subclass members are written; a null value throws here,
                // and no errors are caught.
                new XmlSerializer(value.GetType()).Serialize(stringWriter, value);
                return Encoding.UTF8.GetBytes(stringWriter.ToString());
            }
        }

        public static T DeserializeFromXml<T>(string xml)
        {
            // Runs before the try, so a null xml throws NullReferenceException without being
            // logged.
            LogWriter.Debug("Deserializing XMLLength[" + xml.Length + "] to object [" + (typeof(T) != null ? typeof(T).ToString() : "Unknown Type") + "]");

            try
            {
                var xmlSerializer = new XmlSerializer(typeof(T));
                // Scrubbing first keeps stray control characters and their character references
                // from making the XML reader fail.
                var stringReader = new StringReader(RemoveInvalidXmlContent(xml));
                return (T)(xmlSerializer.Deserialize(stringReader));
            }
            catch (Exception exception)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(exception, "Failed deserializing object", true));
                // Rethrow keeps the original stack trace; unlike the binary readers, XML failures
                // are not turned into default(T).
                throw;
            }
        }

        private static string RemoveInvalidXmlEntities(string xml)
        {
            // Remove invalid character entity references
            var entitiesToRemove = new System.Collections.Generic.List<string>();
            // Hex character references for code points 0x0 to 0x1F, leaving out 0x9, 0xA and 0xD
            // (tab, line feed, carriage return), which XML 1.0 allows.
            entitiesToRemove.Add("&#x0;");
            entitiesToRemove.Add("&#x1;");
            entitiesToRemove.Add("&#x2;");
            entitiesToRemove.Add("&#x3;");
            entitiesToRemove.Add("&#x4;");
            entitiesToRemove.Add("&#x5;");
            entitiesToRemove.Add("&#x6;");
            entitiesToRemove.Add("&#x7;");
            entitiesToRemove.Add("&#x8;");
            entitiesToRemove.Add("&#xB;");
            entitiesToRemove.Add("&#xC;");
            entitiesToRemove.Add("&#xE;");
            entitiesToRemove.Add("&#xF;");
            entitiesToRemove.Add("&#x10;");
            entitiesToRemove.Add("&#x11;");
            entitiesToRemove.Add("&#x12;");
            entitiesToRemove.Add("&#x13;");
            entitiesToRemove.Add("&#x14;");
            entitiesToRemove.Add("&#x15;");
            entitiesToRemove.Add("&#x16;");
            entitiesToRemove.Add("&#x17;");
            entitiesToRemove.Add("&#x18;");
            entitiesToRemove.Add("&#x19;");
            entitiesToRemove.Add("&#x1A;");
            entitiesToRemove.Add("&#x1B;");
            entitiesToRemove.Add("&#x1C;");
            entitiesToRemove.Add("&#x1D;");
            entitiesToRemove.Add("&#x1E;");
            entitiesToRemove.Add("&#x1F;");

            string cleanXml = xml;
            // Each reference is removed in four letter-case forms; for "&#x1A;" the passes remove
            // "&#x1A;", "&#X1a;", "&#x1a;" and "&#X1A;".
            foreach (var entity in entitiesToRemove)
            {
                cleanXml = cleanXml.Replace(entity, "");
                cleanXml = cleanXml.Replace((entity.ToLower().Replace("x", "X")), "");
                cleanXml = cleanXml.Replace((entity.ToLower()), "");
                cleanXml = cleanXml.Replace((entity.ToUpper()), "");
            }
            return cleanXml;
        }
  
        private static string RemoveInvalidXmlCharacters(string text)
        {
            // Keeps only characters XmlConvert.IsXmlChar accepts, so a raw U+0001 is dropped while
            // tab, line feed and carriage return stay.
            return new string(text.Where(ch => System.Xml.XmlConvert.IsXmlChar(ch)).ToArray());
        }

        private static string RemoveInvalidXmlContent(string xml)
        {
            // Raw characters are filtered first, then the escaped references.
            return RemoveInvalidXmlEntities(RemoveInvalidXmlCharacters(xml));
        }
    }
}
