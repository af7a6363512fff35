/*
 * Collects login credentials and a device description, then turns them into form fields. The
 * constructor defaults to non-SSO login with RememberMe on, and builds Env from device details and
 * the first resolved host address. ToDictionary puts either the password or the SSO key under the
 * same Pasword key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Essentials;

namespace Procure.Requests
{
    public class LoginRequest : PPRequest, IRequest
    {
        public bool IsSSO { get; set; }
        public string PortalId { get; set; }
        public string UserName { get; set; }
        public string Pasword { get; set; }
        public string SSOKey { get; set; }
        public bool RememberMe { get; set; }
        public string Env { get; set; }

        public LoginRequest()
        {
            IsSSO = false;
            this.RememberMe = true;
            // Stays empty if the host lookup fails or finds no address, because any exception here
            // is caught and ignored.
            var ip = string.Empty;
            try
            {
                ip = Dns.GetHostName();
                ip = Dns.GetHostAddresses(ip).FirstOrDefault().ToString();
            }
            catch (Exception) { }

            // The format is idiom-manufacturer-(name-version)-address. When no address was found,
            // the string ends in a bare hyphen.
            this.Env = $"{DeviceInfo.Idiom}-{DeviceInfo.Manufacturer}-({DeviceInfo.Name}-{DeviceInfo.VersionString})-{ip}";
        }

        public Dictionary<string, string> ToDictionary()
        {
            var list = new Dictionary<string, string>();
            list.Add("IsSSO", IsSSO.ToString());
            // SSO logins put the SSO key under Pasword, so the dictionary has the same keys in
            // both modes.
            list.Add("Pasword", IsSSO ? SSOKey : Pasword);
            // UserName and PortalId must be set before this call, because ToString on a null value
            // throws NullReferenceException.
            list.Add("UserName", UserName.ToString());
            list.Add("PortalId", PortalId.ToString());
            list.Add("RememberMe", RememberMe.ToString());
            list.Add("Env", Env);
            return list;
        }
    }
}
