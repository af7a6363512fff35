/*
 * Service reply carrying a numeric status, an error message, an untyped result and session details
 * such as the access token.
 */
using System;
namespace Procure.Reponses
{
    public class Response
    {
        public Statuses NamedStatus
        { 
            get
            {
                // Casts the raw Status integer to Statuses; a value with no named member passes
                // through unchanged.
                return (Statuses)this.Status;
            }
        }

        public int Status { get; set; }
        public string ErrorMessage { get; set; }
        public object Result { get; set; }

        public string AccessToken { get; set; }
        public string Version { get; set; }
        public string InstallUrl { get; set; }
    }
}
