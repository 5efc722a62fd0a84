/*
 * Describes the SY_Version_SETP record, which holds the last update date, the last check date and
 * the current update number. IsEqualTo compares records by update number alone. The record can be
 * written to and read from a stream as XML, and any failure either way is rethrown as
 * UpdateClientException.
 */
using System;
using Selbenix.Data.TableProcessor;
using System.Xml.Serialization;
using System.IO;

namespace DraneBex.UpdateClient
{
    public class tblVersionControl : iTableRecord
    {     
        public string TableName { get { return "SY_Version_SETP"; }}

        public clsColumnString RecordID = new clsColumnString("Record ID", 20, 1, true);
        public clsColumnDate LastUpdateDate = new clsColumnDate("Last Update Date");
        public clsColumnDate LastUpdateCheck = new clsColumnDate("Last Update Check");
        public clsColumnInt64 CurrentUpdateNumber = new clsColumnInt64("Current Update Number");

        /// <summary>
        /// Only CurrentUpdateNumber is compared. Records with different IDs or dates but the same
        /// update number count as equal. A null cOther throws on the first access.
        /// </summary>
        public bool IsEqualTo(tblVersionControl cOther)
        {
            if (cOther.CurrentUpdateNumber.Value != this.CurrentUpdateNumber.Value)
            {
                return false;
            }

            return true;
        }

        public void SerializeToStream(Stream cStream)
        {
            // TableName is get-only, so XmlSerializer leaves it out of the XML.
            XmlSerializer cSerializer = new XmlSerializer(typeof(tblVersionControl));
            try
            {
                cSerializer.Serialize(cStream, this);
            }
            catch (Exception e)
            {
                throw new UpdateClientException("Unable to serialize version control record", e);
            }
        }

        public static tblVersionControl DeserializeFromStream(Stream cStream)
        {
            XmlSerializer cSerializer = new XmlSerializer(typeof(tblVersionControl));
            try
            {
                // Any deserialization failure, such as malformed XML or XML for another type,
                // reaches the caller as UpdateClientException.
                return (tblVersionControl)cSerializer.Deserialize(cStream);
            }
            catch (Exception e)
            {
                throw new UpdateClientException("Version file processing failed", e); 
            }
        }
    }
}
