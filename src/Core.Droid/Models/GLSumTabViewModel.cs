/*
 * Groups GL summary rows under one item name; GLItems stays null until assigned.
 */
using System.Collections.Generic;

namespace Procure.Models
{
    public class GLSumTabViewModel
    {
        public GLSumTabViewModel()
        {}

        public string ItemName { get; set; }
        public List<GLSumItemViewModel> GLItems { get; set; }
    }
}
