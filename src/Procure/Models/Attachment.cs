/*
 * Model holding an attachment's Name and raw File bytes, on BaseModel.
 */
namespace Procure
{
    public class Attachment : BaseModel
    {
        public string Name { get; set; }
        public byte[] File { get; set; }
    }
}
