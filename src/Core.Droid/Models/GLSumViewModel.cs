/*
 * Top of the GL summary tree: a list of tabs, each holding its own rows; Tabs is null until
 * assigned.
 */
using System.Collections.Generic;

namespace Procure.Models
{
    public class GLSumViewModel
    {
        public List<GLSumTabViewModel> Tabs;
    }
}
