/*
 * Lets a Dictionary round-trip through XmlSerializer. WriteXml writes each pair as item, key and
 * value elements, using one serializer per type. ReadXml reads the same shape back into this
 * instance. The protected constructor supports binary deserialization through the Dictionary base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace APICommon.Common
{
    /// <summary>
    /// Dictionary that XmlSerializer can write and read, as item elements each holding a key and a
    /// value element.
    /// </summary>
    [Serializable]
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private const string ItemElement = "item";
        private const string KeyElement = "key";
        private const string ValueElement = "value";

        public SerializableDictionary()
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // A self-closed dictionary element has no end tag, so this must be checked before Read
            // moves past it.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
            {
                return;
            }

            reader.MoveToContent();
            // Reads items until the dictionary's own end tag is reached.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement(ItemElement);

                reader.ReadStartElement(KeyElement);
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement(ValueElement);
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // The indexer is used, so a repeated key keeps its last value instead of throwing.
                this[key] = value;

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Consumes the dictionary end tag, leaving the reader after the element.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // Items are written in the dictionary's enumeration order.
            foreach (TKey key in Keys)
            {
                writer.WriteStartElement(ItemElement);

                writer.WriteStartElement(KeyElement);
                // The serializer adds its own element, so a string key is written as key, then
                // string, then the text.
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement(ValueElement);
                valueSerializer.Serialize(writer, this[key]);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
