/*
 * Carries product, GL, GL group, OgId and facility ids plus an All flag for a GL lookup, along
 * with the inherited AccessToken.
 */
namespace Procure.Requests
{
    public class GLRequest : PPRequest
    {
        public long ProductId { get; set; }
        public long GlId { get; set; }
        public long GlGroupId { get; set; }
        public long OgId { get; set; }
        public long FacilityID { get; set; }
        public bool All { get; set; }
    }
}
