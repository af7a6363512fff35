/*
 * Logout request that carries only the inherited AccessToken and declares IRequest.
 */
using System;
using System.Collections.Generic;

namespace Procure.Requests
{
    public class LogoutRequest : PPRequest, IRequest
    {
        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
