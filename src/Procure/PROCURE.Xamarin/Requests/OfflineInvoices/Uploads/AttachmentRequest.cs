/*
 * Defines two attachment requests: one uploads file bytes with a name, a type and a source id, and
 * the other fetches an attachment by id.
 */
using System;
namespace Procure.Requests
{
    public class AttachmentRequest : PPRequest
    {
        public long ID { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// Holds the whole file in memory as a byte array.
        /// </summary>
        public byte[] File { get; set; }
        public string FileName { get; set; }
        public long SourceID { get; set; }
    }

    public class AttachmentGetRequest : PPRequest
    {
        public long ID { get; set; }
    }
}
