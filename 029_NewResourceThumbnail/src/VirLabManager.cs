/*
 * Gives static access to a virtual-lab resource library through one proxy, created on first use
 * and rooted at DirectoryStructure.VirLabPath. Each query builds a QueryParam and hands it to the
 * proxy: equality filters on phase and subject, equality filters on title and keyword, or a single
 * count key. The list methods turn exceptions into empty lists, logging failures only in
 * GetResources, while the count methods let exceptions propagate. The methods that list phases or
 * subjects with resources run one count query per entry.
 */
using System;
using System.Collections.Generic;
using VirLib;
using VirLib.Model;
using Model;
using NewResourceThumbnail;

namespace NewResourceThumbnail
{
    /// <summary>
    /// 虚拟实验室管理者
    /// </summary>
    public class VirLabManager
    {
        private static IVirLibAccess _proxy;
        /// <summary>
        /// Built on the first call and reused for every later query, so all methods share one
        /// proxy.
        /// </summary>
        private static IVirLibAccess proxy
        {
            get
            {
                if (_proxy == null)
                {
                    _proxy = new VirLabAccessProxy(DirectoryStructure.VirLabPath);
                }
                return _proxy;
            }
        }
        /// <summary>
        /// 获取虚拟实验室资源
        /// </summary>
        /// <returns></returns>
        public static List<VirLib.Model.Resource> GetResources(string phase, string subject)
        {
            // Phase and subject both go in as equality filters, on the Phase and Subject keys.
            QueryParam param = GetParam(phase, subject);
            List<VirLib.Model.Resource> results = null;
            try
            {
                results = proxy.QueryRes(param);
                // A null reply is logged and replaced by an empty list. Together with the catch
                // below, this means callers never receive null.
                if (results == null)
                {
                    Logger.Log.Error("获取虚拟实验室资源失败!");
                    return new List<VirLib.Model.Resource>();
                }
                return results;
            }
            catch (Exception exp)
            {
                Logger.Log.Error(string.Format("VirtualLabView::GetResources() 获取虚拟实验室资源失败! Error[{0}]", exp.Message));
                return new List<VirLib.Model.Resource>();
            }
        }

        private static QueryParam GetParam(string phase, string subject)
        {
            return new QueryParam()
            {
                EqualParam =
                {
                    new KeyValuePair<string, string>("Phase", phase),
                    new KeyValuePair<string, string>("Subject", subject)
                }
            };
        }

        /// <summary>
        /// The same keyword is set for both the Title and Keyword filters, and the proxy's QueryRes
        /// decides how the two combine.
        /// </summary>
        private static QueryParam GetParamWithKeyword(string keyword)
        {
            return new QueryParam()
            {
                EqualParam =
                {
                    new KeyValuePair<string, string>("Title", keyword),
                    new KeyValuePair<string, string>("Keyword", keyword)
                }
            };
        }
        /// <summary>
        /// 获取所有学科
        /// </summary>
        /// <returns></returns>
        public static List<string> GetSubjects()
        {
            List<string> subjects = new List<string>();
            try
            {
                // A null reply is replaced by an empty list. If the call throws, the catch
                // swallows the exception and the empty list created above is returned.
                subjects = proxy.GetAllSubject();
                if (subjects == null)
                {
                    subjects = new List<string>();
                }
            }
            catch (Exception)                
            {
            }
            return subjects;
        }
        /// <summary>
        /// 获取所有学段
        /// </summary>
        /// <returns></returns>
        public static List<string> GetPhases()
        {
            List<string> phases = new List<string>();
            try
            {
                // Handled the same way as GetSubjects: both a null reply and an exception give an
                // empty list.
                phases = proxy.GetAllPhase();
                if (phases == null)
                {
                    phases = new List<string>();
                }
            }
            catch (Exception)
            {
            }
            return phases;
        }
        /// <summary>
        /// 获取有资源的学段
        /// </summary>
        /// <returns></returns>
        public static List<string> GetPhasesWithRes()
        {
            // Runs one count query per phase. For example, three phases with counts 4, 0 and 2
            // keep the first and the third. Exceptions from QueryCount are not caught here.
            List<string> phases = GetPhases();
            List<string> phasesWithRes = new List<string>();
            foreach (string onePhase in phases)
            {
                if (GetOnePhaseResCount(onePhase) > 0)
                {
                    phasesWithRes.Add(onePhase);
                }
            }
            return phasesWithRes;
        }
        /// <summary>
        /// 获取有资源的学科
        /// </summary>
        /// <returns></returns>
        public static List<string> GetSubjectsWithRes()
        {
            // Filters subjects the same way GetPhasesWithRes filters phases, with one count query
            // per subject.
            List<string> subjects = GetSubjects();
            List<string> subjectsWithRes = new List<string>();
            foreach (string oneSubject in subjects)
            {
                if (GetOneSubjectResCount(oneSubject) > 0)
                {
                    subjectsWithRes.Add(oneSubject);
                }
            }
            return subjectsWithRes;
        }

        public static int GetOnePhaseResCount(string phase)
        {
            QueryParam param = new QueryParam();
            // Only CountParam is set. The proxy's count is returned unchanged, and any exception
            // reaches the caller.
            param.CountParam = new KeyValuePair<string, string>("Phase", phase);
            return proxy.QueryCount(param);
        }

        public static int GetOneSubjectResCount(string subject)
        {
            QueryParam param = new QueryParam();
            param.CountParam = new KeyValuePair<string, string>("Subject", subject);
            return proxy.QueryCount(param);
        }

        /// <summary>
        /// Wraps each raw result in a ResourceItem. If QueryRes returns null, the foreach throws
        /// and the catch returns an empty list, as it does for any other exception.
        /// </summary>
        public static List<ResourceItem> SearchVirExpriments(string keyword)
        {
            try
            {
                var param = GetParamWithKeyword(keyword);
                var results = proxy.QueryRes(param);
                List<ResourceItem> resultRs = new List<ResourceItem>();
                foreach (var result in results)
                {
                    ResourceItem virExp = new ResourceItem(result);
                    resultRs.Add(virExp);
                }
                if (resultRs == null)
                {
                    return new List<ResourceItem>();
                }
                return resultRs;
            }
            catch (Exception)
            {
                return new List<ResourceItem>();
            }
        }
    }
}
