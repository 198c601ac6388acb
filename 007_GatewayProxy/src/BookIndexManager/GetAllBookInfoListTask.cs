/*
 * Fetches book index records and turns the JSON array reply into a dictionary from code to Book,
 * with each book marked ResourceCategory.EBook. The base class sends the request. GetTaskInfos,
 * called by the owner, parses the finished reply once under this class's lock and stores the
 * outcome in taskInfos. A non-OK status leaves the result null, and an empty body gives an empty
 * List<string>. Any other reply gives the dictionary. The task adds no request parameters of its
 * own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GatewayProxy.PostData;
using System.Collections;
using Utils;
using GatewayProxy.Interface;
using System.Net;
using Newtonsoft.Json.Linq;
using Model;
namespace GatewayProxy.BookIndexManager
{
    /// <summary>
    /// 获取所有课本信息任务,code,indexInfo
    /// </summary>
    public class GetAllBookInfoListTask : TransportDataTask
    {
        /// <summary>
        /// Serializes GetTaskInfos so that a reply is parsed and stored by one caller at a time.
        /// </summary>
        private object lockObj = new object();

        public GetAllBookInfoListTask(Hashtable table)
            : base(table)
        {

        }

        public override TaskInfos GetTaskInfos()
        {
            {
                object thisLock = null;
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(thisLock = this.lockObj, ref lockWasTaken);
                    // Each branch clears Result, and success makes TaskResult non-null, so a reply
                    // is parsed at most once. Later calls only refresh status and error code.
                    if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                    {
						if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
						{
							Utils.LogUtil.Log.Error("查询所有课本目录信息错误");
							// With Result cleared as well, later calls leave TaskResult null.
							taskInfos.TaskResult = null;
							threadWorker.Result = null;
						}
						else
						{
                            string retStr = threadWorker.Result.ResultStr;
							// This return still runs the finally block and releases the lock.
							// Status and error code in taskInfos are not refreshed on this call.
							if (string.IsNullOrEmpty(retStr))
							{
								taskInfos.TaskResult = new List<string>();
								threadWorker.Result = null;
								return taskInfos;
							}
                            // The body must be a JSON array, or JArray.Parse throws. The exception
                            // leaves Result in place, so the next call parses it again.
                            JArray jarr = JArray.Parse(retStr);
							Dictionary<string, Book> codeBookInfoDic = new Dictionary<string, Book>();
							if (jarr.Count > 0)
							{
								foreach (var token in jarr)
								{
									// Elements without a code field are skipped. For kept
									// elements, the text of indexInfo is deserialized as a Book.
									if (token["code"] != null)
									{
                                        string code = token["code"].ToString();
                                        string indexInfo = token["indexInfo"].ToString();
										Book book = SerializeUtil.DeserializeFromJSON<Book>(indexInfo);

										// 列表只有课本信息
										book.IndexInfo.Category = ResourceCategory.EBook;
                                        // Dictionary.Add throws on a repeated code. The exception
                                        // ends the call the way a parse failure does, after the
                                        // lock is released.
                                        codeBookInfoDic.Add(code, book);
									}
								}
							}
							taskInfos.TaskResult = codeBookInfoDic;
							threadWorker.Result = null;
						}
                    }
                    taskInfos.TaskStatus = TaskStateCode;
                    taskInfos.ErrorCode = TaskErrorCode;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(thisLock);
                    }
                }
                return taskInfos;
            }
        }

        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable requestParams = base.GetPostParamsTable(str);
            return requestParams;
        }

        /// <summary>
        /// Throws ArgumentException naming all required keys when paras is null. Otherwise it
        /// throws for the first key that is absent or maps to null.
        /// </summary>
        private void CheckParameter(Hashtable paras, List<string> checkParas)
        {
            if (checkParas != null && paras == null)
            {
                string paraStr = "";
                foreach (var checkPara in checkParas)
                {
                    paraStr += ":" + checkPara;
                }
                throw new ArgumentException("验证参数错误,没有指定参数" + paraStr);
            }
            foreach (var checkPara in checkParas)
            {
                if (!paras.Contains(checkPara) || paras[checkPara] == null)
                {
                    throw new ArgumentException(string.Format("验证参数错误,没有指定参数 {0},或者参数对应值为空", checkPara));
                }
            }
        }


    }


}
