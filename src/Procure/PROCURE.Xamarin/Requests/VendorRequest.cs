/*
 * Filters vendors by id, name, facility and an offline flag, and carries the inherited token.
 */
using System;
using System.Collections.Generic;
namespace Procure.Requests
{
    public class VendorRequest : PPRequest, IRequest
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public bool IsOffline { get; set; }
        public long FacilityID { get; set; }
        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
