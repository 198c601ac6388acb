/*
 * Contract that returns the resource indexes matching a keyword string.
 */
using System.Collections.Generic;
using Model;

namespace WhiteboardModel
{
    public interface IQueryResource
    {
        List<ResourceIndex> QueryResource(string keyword);
    }
}
