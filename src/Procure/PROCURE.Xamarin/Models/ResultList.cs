/*
 * Generic wrapper that pairs a list of items with a separately set Total count.
 */
using System.Collections.Generic;

namespace Procure.Models
{
	public class ResultList<T>
	{
        public int Total { get; set; }
		public List<T> Items { get; set; }

        public ResultList()
        {
            // Items starts as an empty list, so callers can enumerate it before data arrives.
            // Total is not tied to Items.Count.
            this.Items = new List<T>();
        }
    }

}
