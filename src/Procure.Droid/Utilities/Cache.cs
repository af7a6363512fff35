/*
 * A lazily created app-wide singleton of session and filter state that the pages share. The first
 * access to Instance loads the saved login request from SQLite and sets the menu to a single Home
 * group containing Login. It also picks the server address and sets default filters: a date range
 * from two months ago to tomorrow, all facilities and all vendors. Pages keep per-name Paging
 * objects here through GetOrSetPaging.
 */
using System;
using Procure.Requests;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;

using Microsoft.AppCenter.Analytics;
using Procure.Views;
using Procure.Reponses;
using Procure.Models;

namespace Procure
{
    public class Cache
    {
        public string AccessToken { get; set; }
        public LoginRequest Request { get; set; }
        static Cache _instance { get; set; }
        public ObservableCollection<Grouping<string, string>> MenuItems { get; set; }
        public LoginResult DashboardResult { get; set; }
        List<Paging> PagingDetails { get; set; }
        public PageNames CurrentPageName { get; set; }
        public string CurrentServerURL { get; set; }
        public string ServerVersion { get; set; }
        public long SelectedID { get; set; }
        public long SelectedFacilityID { get; set; }
        public String SelectedCode { get; set; }
        public bool IsViewOnly { get; set; }
        public List<ProcureMenuNode> Menus { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int IncreaseBy { get; set; }
        public int DecimalIncreaseBy { get; set; }
        public bool My { get; set; }
        public FacilityResult Facility { get; set; }
        public VendorViewModel Vendor { get; set; }
        public string SearchText { get; set; }
        public GLSumType GLSumType { get; set; }

        /// <summary>
        /// CurrentPageName is set to Login only when the instance is first created; later accesses
        /// return the same object.
        /// </summary>
        public static Cache Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Cache();
                    _instance.CurrentPageName = PageNames.Login;
                }
                return _instance;
            }
        }

        public bool Reload
        {
            get; internal set;
        }

        Cache()
        {
            using (var repo = new Repository())
            {
                Request = repo.Connection.Table<LoginRequest>().FirstOrDefault();
                if (Request == null)
                {
                    Request = new LoginRequest();
                }
            }
            MenuItems = new ObservableCollection<Grouping<string, string>>();
            MenuItems.Add(new Grouping<string, string>("Home", new List<string> { "Login" }));
            CurrentServerURL = Environment.GetEnvironmentVariable("PROCURE_SERVER_URL") ?? Constants.CurrentServerURL;
            // If today is day D, StartDate is midnight of D minus two months and EndDate is
            // midnight of D+1, so all of today falls inside the range.
            StartDate = DateTime.Now.Date.AddMonths(-2);
            EndDate = DateTime.Now.Date.AddDays(1);
            PagingDetails = new List<Paging>();
            IncreaseBy = 1;
            DecimalIncreaseBy = 1;
            My = false;
            SearchText = string.Empty;
            Facility = new FacilityResult { ID = 0, Name = "All Facilities" };
            Vendor = new VendorViewModel { ID = 0, Name = "All Vendors" };
        }

        /// <summary>
        /// Resets only the menu, back to the single Home/Login group, and replaces DashboardResult
        /// with empty data. The token, saved request, filters and paging stay as they are. Clearing
        /// and refilling the same ObservableCollection lets a ListView bound to MenuItems see the
        /// change.
        /// </summary>
        public void Reset()
        {
            MenuItems.Clear();
            MenuItems.Add(new Grouping<string, string>("Home", new List<string> { "Login" }));
            DashboardResult = new LoginResult(new List<ProcureMenuTree>(), new DashboardResult(), new List<ArrayOfGraphResultG>());
        }

        /// <summary>
        /// Looks up by exact name and adds a new entry on a miss. PagingDetails changes only here,
        /// so each name has at most one Paging for the life of the cache.
        /// </summary>
        public Paging GetOrSetPaging(string pageName)
        {
            Paging paging = PagingDetails.Where(o => o.Name == pageName).FirstOrDefault();
            if (paging == null)
            {
                paging = new Paging(pageName);
                PagingDetails.Add(paging);
            }

            return paging;
        }
    }
}
