/*
 * Sends one request body on a background thread: first the header bytes, then the file in
 * 4096-byte chunks, then the trailing bytes. It then reads the response and records success or an
 * error code in ThreadStateCode. ThreadSuspend and ThreadCancel clear IsStarting, so the chunk
 * loop stops at its next check. Because the state code is then no longer Start_Ok, the trailer and
 * the response are skipped. The worker closes its streams in a finally block, then raises
 * ThreadFinished, and getNewRange builds a resume range from the byte count sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using GatewayProxy.Interface;
using Utils;

namespace GatewayProxy.Upload
{
    internal class UploadThread : TaskThread
    {
        public event Action<TaskThread> ThreadFinished;
        /// <summary>
        /// Counts file bytes only, not header or trailer bytes; the worker thread writes it, and
        /// UploadedSize and getNewRange read it.
        /// </summary>
        private long uploadedSize;
        private byte[] contentHeaderBytes;
        private byte[] contentEndBytes;
        private HttpWebRequest httpWebRequest;
        private FileStream fileStream;
        private Stream requestStream;
        /// <summary>
        /// Range is a struct, so this holds a copy of the caller's value; only its to field is read
        /// later, in getNewRange.
        /// </summary>
        private Range range;

        /// <summary>
        /// 已上传的字节数
        /// </summary>
        public long UploadedSize
        {
            get { return uploadedSize; }
        }

        internal UploadThread(HttpWebRequest httpWebRequest, Stream requestStream, FileStream fileStream, byte[] contentHeaderBytes,
                             byte[] contentEndBytes, ref Range range)
        {
            this.httpWebRequest = httpWebRequest;
            this.fileStream = fileStream;
            this.requestStream = requestStream;
            this.contentHeaderBytes = contentHeaderBytes;
            this.contentEndBytes = contentEndBytes;
            this.range = range;
        }

        /// <summary>
        /// Returns at once; the upload itself runs on a new thread in ThreadUpload.
        /// </summary>
        public override void ThreadStart()
        {
            // Set before the thread runs, so a cancel or suspend that comes first is not
            // overwritten.
            ThreadStateCode = TaskErrorCode.Start_Ok;
            Thread upload_thread = new Thread(ThreadUpload);
            upload_thread.Start();
        }


        private void ThreadUpload()
        {
            StreamReader requestReader = null;
            Stream responseStream = null;
            HttpWebResponse response = null;
            try
            {
                requestStream.Write(contentHeaderBytes, 0, contentHeaderBytes.Length);
                if (fileStream != null)
                {
                    byte[] fileBytes = new byte[4096];
                    int bytesRead = 0;
                    // IsStarting is checked before each read, so a suspend or cancel takes effect
                    // at a chunk boundary; a Read returning 0 marks end of file.
                    while (IsStarting && (bytesRead = fileStream.Read(fileBytes, 0, fileBytes.Length)) != 0)
                    {
                        requestStream.Write(fileBytes, 0, bytesRead);
                        uploadedSize += bytesRead;
                    }
                }
                // After a suspend or cancel the trailer is never written and no response is read,
                // leaving the code set by that call.
                if (ThreadStateCode == TaskErrorCode.Start_Ok)
                {
                    requestStream.Write(contentEndBytes, 0, contentEndBytes.Length);
                    requestStream.Flush();
                    httpWebRequest.Timeout = UADControl.HttpTimeOut;
                    response = ((HttpWebResponse)httpWebRequest.GetResponse());
                    responseStream = response.GetResponseStream();
                    bool isUploaded = false;
                    // POST counts as uploaded only when the body text is exactly "1"; PUT only
                    // when the status is 200. Any other method leaves isUploaded false, so the
                    // thrown exception ends in the general handler as Net_Error.
                    switch (httpWebRequest.Method.ToUpper())
                    {
                        case "POST":
                            requestReader = new StreamReader(responseStream, Encoding.Default);
                            string responseText = requestReader.ReadToEnd();//若服务端正常接收到文件，返回字符“1”
                            if (responseText.Equals("1"))
                                isUploaded = true;
                            break;
                        case "PUT":
                            if (System.Net.HttpStatusCode.OK == response.StatusCode)
                                isUploaded = true;
                            break;
                    }
                    if (isUploaded)
                        ThreadStateCode = TaskErrorCode.Success;
                    else
                        throw new Exception("服务端返回协议无效，上传失败");
                }
            }
            catch (System.InvalidOperationException e)
            {
                // Caught ahead of the general handler and mapped to its own code,
                // SerializeObject_Error.
                LogUtil.Log.Error(e.StackTrace, e);
                ThreadStateCode = TaskErrorCode.SerializeObject_Error;
            }
            catch (System.Threading.ThreadAbortException e)
            {
                LogUtil.Log.Error(e.StackTrace, e);
                ThreadStateCode = TaskErrorCode.Thread_Abort_Error;
            }
            catch (Exception e)
            {
                // Covers everything else, including a WebException from GetResponse and the
                // protocol exception thrown above.
                LogUtil.Log.Error(e.StackTrace, e);
                ThreadStateCode = TaskErrorCode.Net_Error;
            }
            finally
            {
                try
                {
                    // Closed inside its own try, so a failure here is logged and the later closes
                    // still run.
                    if (requestStream != null) requestStream.Close();
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(
                   string.Format("requestStream.close error\r\ne.StackTrace:{0}", ex.StackTrace), ex);
                }
                if (fileStream != null) fileStream.Close();
                if (responseStream != null) responseStream.Close();
                if (requestReader != null) requestReader.Close();
                if (response != null) response.Close();
            }

            //线程结束.
            if (ThreadFinished != null)
                ThreadFinished.Invoke(this);
        }

        /// <summary>
        /// Only sets flags; the worker may still send the chunk it is writing, so UploadedSize can
        /// grow once more.
        /// </summary>
        public override void ThreadSuspend()
        {
            IsStarting = false;
            ThreadStateCode = TaskErrorCode.Suspend;
        }

        public override void ThreadCancel()
        {
            IsStarting = false;
            ThreadStateCode = TaskErrorCode.Cancel;
        }

        public Range getNewRange()
        {
            Range range;
            // Resumes one past the bytes sent: after 8192 bytes, from becomes 8193 while to keeps
            // the original end.
            range.from = this.uploadedSize + 1;
            range.to = this.range.to;
            return range;
        }
    }
}
