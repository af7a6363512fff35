/*
 * Plain data shapes for the login reply: the menu tree, dashboard news and graph data. Each menu
 * node has a name and a view-only flag, and tree nodes add a list of child nodes. DashboardResult
 * starts with an empty news list, so callers can enumerate it without a null check. The
 * LoginResult constructor leaves Job and Facility unset.
 */
using System.Collections.Generic;
namespace Procure
{
    public class LoginResult
    {
        public string Job { get; set; }
        public string Facility { get; set; }
        public List<ProcureMenuTree> MenuItems { get; set; }
        public DashboardResult Dashboard { get; set; }
        public List<ArrayOfGraphResultG> GraphResult { get; set; }
        public LoginResult(List<ProcureMenuTree> menuInfo, DashboardResult dashboardResult, List<ArrayOfGraphResultG> result)
        {
            MenuItems = menuInfo;
            Dashboard = dashboardResult;
            GraphResult = result;
        }
    }

    public class ProcureMenuNode
    {
        public string Name { get; set; }
        public bool ViewOnly { get; set; }
        public ProcureMenuNode(string name, bool viewOnly)
        {
            Name = name;
            ViewOnly = viewOnly;
        }
    }
    public class ProcureMenuTree : ProcureMenuNode
    {
        public List<ProcureMenuNode> Children { get; set; }
        public ProcureMenuTree(string name, bool viewOnly) : base(name, viewOnly)
        {
            Children = new List<ProcureMenuNode>();
        }
    }
    

    public class DashboardResult
    {
        public List<NewsMessageResult> NewsMessages { get; set; }

        public DashboardResult()
        {
            NewsMessages = new List<NewsMessageResult>();
        }
    }
    public class NewsMessageResult
    {
        public string Date { get; set; }
        public string Message { get; set; }
    }
}
