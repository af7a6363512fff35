/*
 * Adds GL, product, group, facility and other identifier fields to the row-indexed BaseModel.
 */
namespace Procure
{
    public class BaseGLModel : BaseModel
    {
        public string Gl { get; set; }
        public long ProductId { get; set; }
        public long GlId { get; set; }
        public long GlGroupId { get; set; }
        public long OgId { get; set; }
        public long FacilityID { get; set; }
    }
}
