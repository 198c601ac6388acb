/*
 * Fetches index records for a chosen set of books by sending the caller's bookids entry as a
 * request parameter. The reply is parsed like the full-list task into a code-to-Book dictionary,
 * with each book marked ResourceCategory.EBook. The result is stored as a pair with the string
 * "0". The owner's GetTaskInfos call does the parsing once, under this class's lock.
 */
using System;
using System.Collections.Generic;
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
    /// 批量获取课本信息,code:indexInfo
    /// </summary>
    public class GetBookInfosBatchTask : TransportDataTask
    {
        /// <summary>
        /// Serializes GetTaskInfos on this task instance.
        /// </summary>
        private object lockObj = new object();

        public GetBookInfosBatchTask(Hashtable table)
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
                    // Result is cleared in each branch, and success sets TaskResult, so a reply is
                    // parsed at most once.
                    if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                    {
						if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
						{
							Utils.LogUtil.Log.Error("查询所有课本目录信息错误");
							taskInfos.TaskResult = null;
							threadWorker.Result = null;
						}
						else
						{
                            string retStr = threadWorker.Result.ResultStr;
							if (string.IsNullOrEmpty(retStr))
							{
								// An empty body gives a plain empty List<string>, not a pair. This
								// return skips refreshing status and error code, though finally
								// still releases the lock.
								taskInfos.TaskResult = new List<string>();
								threadWorker.Result = null;
								return taskInfos;
							}
                            JArray jarr = JArray.Parse(retStr);
							Dictionary<string, Book> codeBookInfoDic = new Dictionary<string, Book>();
							if (jarr.Count > 0)
							{
								foreach (var token in jarr)
								{
									// Elements without code are skipped, and indexInfo's text is
									// deserialized as a Book. A repeated code makes Dictionary.Add
									// throw, and Result is then left for the next call.
									if (token["code"] != null)
									{
                                        string code = token["code"].ToString();
                                        string indexInfo = token["indexInfo"].ToString();
										Book book = SerializeUtil.DeserializeFromJSON<Book>(indexInfo);

										// 列表只有课本信息
										book.IndexInfo.Category = ResourceCategory.EBook;
                                        codeBookInfoDic.Add(code, book);
									}
								}
							}
							// The second item of the pair is the string "0" on every successful
							// parse.
							taskInfos.TaskResult = Tuple.Create(codeBookInfoDic,"0");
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
            // The bookids entry is sent as text. A missing entry makes ToString throw.
            requestParams.Add("bookids", paramsTable["bookids"].ToString());
            return requestParams;
        }
    }
}
