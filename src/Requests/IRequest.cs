/*
 * A request exposes its parameters as string key/value pairs through ToDictionary.
 */
using System.Collections.Generic;

namespace Procure.Requests
{
    public interface IRequest
    {
        Dictionary<string, string> ToDictionary();
    }
}
