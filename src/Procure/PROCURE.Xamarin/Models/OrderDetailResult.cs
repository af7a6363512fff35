/*
 * Pairs an order's approval text with its list of order lines.
 */
using System.Collections.Generic;

namespace Procure.Models
{
    public class OrderDetailResult
    {
        public string ApprovalText { get; set; }
        public List<OrderDetail> OrderDetails { get; set; }
    }
}
