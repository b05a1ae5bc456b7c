/*
 * Lets a generic dictionary round-trip through XmlSerializer. Each entry is written as an item
 * element holding a key element and a value element, each filled by a serializer for its own type.
 * ReadXml expects the same shape and adds entries in document order.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace System.Collections.Generic
{
    [XmlRoot("dictionary")]
    [Obfuscation(ApplyToMembers=true, Exclude=true)]
    [Serializable]    
    public class SerializableDictionary<TKey, TValue>  : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region IXmlSerializable Members
        public XmlSchema GetSchema()
        {
            // No schema is offered; ReadXml and WriteXml alone define the format.
            return null;
        }

        /// <summary>
        /// Reads XML document.
        /// </summary>
        /// <param name="reader">Reader</param>
        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // This check must come before Read, which moves past the start tag; an empty wrapper
            // adds nothing and leaves the reader after it.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
            {
                return;
            }

            // Each pass consumes one item until the wrapper's end tag is reached.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws on a duplicate key, so XML with repeated keys fails partway, with the
                // earlier entries already added.
                Add(key, value);
                reader.ReadEndElement();
                // MoveToContent skips whitespace between items, so the NodeType test sees either
                // the next item or the end tag.
                reader.MoveToContent();
                
            }
            reader.ReadEndElement();
        }
        /// <summary>
        /// Writes XML document.
        /// </summary>
        /// <param name="writer">Writer</param>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            // Only items are written here; XmlSerializer writes the enclosing element itself.
            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion    
  }
}
