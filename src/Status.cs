/*
 * Holds one status-history entry: its status definition, who set it, a note and a parent id.
 */
namespace Procure
{
    public class Status : BaseModel
    {
        public string D { get; set; }
        public string T { get; set; }
        public string StatusDef { get; set; }
        public string StatusBy { get; set; }
        public string Note { get; set; }
        public long ParentId { get; set; }
    }
}
