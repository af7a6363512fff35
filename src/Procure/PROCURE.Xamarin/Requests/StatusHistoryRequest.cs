/*
 * Requests the status history for an id and a detail id, typed by StausHistoryRequestType, with an
 * IsNote flag.
 */
using System;
namespace Procure.Requests
{
    public class StatusHistoryRequest : PPRequest
    {
        public StausHistoryRequestType Type { get; set; }
        public long Id { get; set; }
        public long DetailId { get; set; }

        public bool IsNote { get; set; }
    }
}
