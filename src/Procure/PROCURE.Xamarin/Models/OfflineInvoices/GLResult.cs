/*
 * GL account entry with an id, a code and a name, plus a combined label built from them.
 */
namespace Procure.Models
{
    public class GLResult : BaseModel
    {
        public long Id { get; set; }
        public string Gl { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Joins code and name with a pipe, so Gl "4000" and Name "Supplies" give "4000|Supplies".
        /// A null part renders as empty text.
        /// </summary>
        public string CodeName { get { return $"{Gl}|{Name}"; } }
    }
}
