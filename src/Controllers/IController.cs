/*
 * Generic controller contract that turns one REQ request into a list of RES results.
 */
using System.Collections.Generic;

namespace Procure.Controllers
{
    public interface IController<REQ, RES>
    {
        List<RES> GetResult(REQ request);
    }
}
