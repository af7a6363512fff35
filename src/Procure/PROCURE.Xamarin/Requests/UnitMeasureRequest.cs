/*
 * Filters units of measure by id, code or name, declaring IRequest alongside PPRequest.
 */
using System;
using System.Collections.Generic;
namespace Procure.Requests
{
    public class UnitMeasureRequest : PPRequest, IRequest
    {
        public long ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }

        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
