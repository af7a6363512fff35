/*
 * Models an order header with code, location, facility, vendor, date, cost and status text. It
 * declares no equality override of its own.
 */
namespace Procure.Models
{
    public class Order : BaseModel
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Location { get; set; }
        public long FacilityID { get; set; }
        public string Vendor { get; set; }
        public string Date { get; set; }
        public string Cost { get; set; }
        public string StatusDef { get; set; }
    }
}
