/*
 * Extends Dictionary with IXmlSerializable so that XmlSerializer writes each entry as an item
 * element holding a key element and a value element, each produced by an XmlSerializer built for
 * its own type. ReadXml reads the same layout back and adds the entries to this dictionary.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace System.Xml.Serialization
{
    /// <summary>
    /// A dictionary that can be written to and read from XML, storing each
    /// entry as an item with a key and a value.
    /// </summary>
	[XmlRootAttribute("dictionary")]
	public sealed class SerializableDictionary<TKey, TValue>
		: Dictionary<TKey, TValue>, IXmlSerializable
	{
        public System.Xml.Schema.XmlSchema GetSchema() { return(null); }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // A self-closing element has no end tag to consume, so the flag is read before Read
            // moves past it, and the method returns with nothing added.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws on a key that is already present, so XML holding the same key twice
                // fails to load instead of overwriting the earlier entry.
                this.Add(key, value);

                reader.ReadEndElement();
                // Skips whitespace so that the loop test sees either the next item or the closing
                // element.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // Only item elements are written here; XmlSerializer writes the enclosing element,
            // which matches ReadXml consuming its own start and end tags.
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
    }
}
