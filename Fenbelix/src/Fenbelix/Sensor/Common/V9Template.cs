/*
 * Describes one record layout. AddField looks up each field's length in V9Netflow.Fields and grows
 * dataSize and the header's field count together, so PduSize is the byte size of one record and
 * FlowsetLength is the template's own size.
 */
using System;
using System.Collections.Generic;

namespace Fenbelix.Sensor.Common
{
	[Serializable]
	public class V9Template
	{
		public V9TemplateHeader header;
		public List<V9TemplateField> fields;
		public UInt16 dataSize;
		public UInt16 sendFrequency = 0;

		public V9Template() : this(356) {}
		public V9Template(UInt16 id)
		{
			this.header.templateId = id;
			fields = new List<V9TemplateField>();
		}

		public void AddField(Fenbelix.Sensor.Export.FlowEntryItemType type)
		{
			V9TemplateField newField = new V9TemplateField();
			newField.Type = type;
			// Every type passed in must have an entry in this table.
			newField.Length = V9Netflow.Fields[type];

			fields.Add(newField);
			
			dataSize += newField.Length;
			header.fieldCount++;
		}

    public void AddFieldsRange(List<Fenbelix.Sensor.Export.FlowEntryItemType> Entries)
    {
      foreach (Fenbelix.Sensor.Export.FlowEntryItemType ientry in Entries)
      {
        AddField(ientry);
      }
    }

		public List<V9TemplateField> GetFields()
		{
			return fields;
		}

		public UInt16 TemplateId
		{
			get { return header.templateId; }
		}

		public UInt16 FieldCount
		{
			get { return header.fieldCount; }
		}

		public UInt16 FlowsetLength
		{
			// Four bytes per field plus eight; for example, three fields give (3 + 2) * 4 = 20.
			get { return (UInt16)((this.FieldCount + 2) * 4); }
		}

		public UInt16 PduSize
		{
			get { return dataSize; }
		}

		public UInt16 SendFrequency
		{
			get { return sendFrequency; }
			set { sendFrequency = value; }
		}
	}
}
