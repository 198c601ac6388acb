/*
 * Defines the resource library contract: add, delete and update Resource records, query or count
 * them by QueryParam, merge another database, and list subjects and phases through the two small
 * interfaces it extends.
 */
using System.Collections.Generic;
using VirLib.Model;

namespace VirLib
{
    public interface IVirLibAccess : ISubject, IPhase
    {
        string Add(Resource res);
        int Delete(string id);
        int Update(string id, Resource newRes);
        List<Resource> QueryRes(QueryParam param);
        List<Resource> QueryResByPage(QueryParam param, ref int totalCount, int page = -1, int pageSize = 15);
        int QueryCount(QueryParam param);
        bool Merge(string sourceDb);
    }

    public interface ISubject
    {
        List<string> GetAllSubject();
    }

    public interface IPhase
    {
        List<string> GetAllPhase();
    }
}
