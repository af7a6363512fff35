/*
 * Facility lookup filter by id, code, name or vendor, with an All flag.
 */
namespace Procure.Requests
{
    public class FacilityRequest : PPRequest
    {
        public long ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public long VendorID { get; set; }
        public bool All { get; set; }
    }
}
