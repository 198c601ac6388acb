/*
 * Builds multipart/form-data request bodies by hand and posts them with WebClient. The boundary is
 * read from ContentType: the current ASP.NET request's content type when an HttpContext exists,
 * and a fixed multipart value otherwise. Each CreateFieldData call yields one part, for a plain
 * field or a file. JoinBytes concatenates the parts and appends the closing marker, and UploadData
 * sends the result with the same content type and reports success along with the response bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Collections;
using System.IO;
using System.Web;
namespace com.milefen.UADTool
{
    public class CreateBytes
    {
        /// <summary>
        /// UTF-8 is used for every header and field value written into the body.
        /// </summary>
        private Encoding encoding = Encoding.UTF8;
        public byte[] JoinBytes(ArrayList byteArrays)
        {
            int totalSize = 0;

            int copyPos = 0;

            // The closing marker is Boundary followed by "--" and a space. If Boundary is null,
            // string concatenation yields just "-- ".
            string endBoundary = this.Boundary+"-- ";
           byte[] endBoundaryBytes= encoding.GetBytes(endBoundary);
           // Appends to the caller's list, so joining the same list twice adds a second closing
           // marker.
           byteArrays.Add(endBoundaryBytes);

            // Every element must be a byte[]; anything else throws InvalidCastException in this
            // foreach.
            foreach (byte[] b in byteArrays)
            {
                totalSize += b.Length;
            }
            // Sizes add up exactly: parts of 10 and 20 bytes plus a 5-byte marker give a 35-byte
            // array.
            byte[] data = new byte[totalSize];

            foreach (byte[] b in byteArrays)
            {
                b.CopyTo(data, copyPos);
                copyPos += b.Length;
            }

            return data;

        }

        public bool UploadData(string uploadUrl, byte[] bytes, out byte[] responseBytes)
        {

            WebClient uploadWebClient = new WebClient();
            uploadWebClient.Headers.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
            uploadWebClient.Headers.Add("Accept-Language", "en-us,en;q=0.5");
            uploadWebClient.Headers.Add("Accept-Encoding", "gzip,deflate");
            uploadWebClient.Headers.Add("Accept-Charset", "ISO-8859-1,utf-8;q=0.7,*;q=0.7");
            // This form-urlencoded header is replaced two lines down by Headers.Set, so the
            // request goes out with the multipart ContentType.
            uploadWebClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            // Appends method=uploadresource to the query string of uploadUrl.
            uploadWebClient.QueryString["method"] = "uploadresource";
            uploadWebClient.Headers.Set("Content-Type", ContentType);
            
            try
            {
                // WebClient throws WebException for a non-success status as well as for connection
                // failures, so both cases reach the catch below.
                responseBytes = uploadWebClient.UploadData(uploadUrl, bytes);
                return true;
            }
            catch (WebException ex)
            {

                // The error body is read to its end when a response exists; a connection failure
                // leaves responseBytes null. Either way the method returns false.
                responseBytes = null;
                if (ex.Response != null)
                {
                    Stream ResponseStream = ex.Response.GetResponseStream();
                    MemoryStream buffer = new MemoryStream();
                    byte[] chunk = new byte[4096];
                    int read;
                    while ((read = ResponseStream.Read(chunk, 0, chunk.Length)) > 0)
                        buffer.Write(chunk, 0, read);
                    responseBytes = buffer.ToArray();
                }
                
            }
            return false;


        }
        public string Boundary
        {
            get
            {
                string contentType = ContentType;
                string[] split1 = contentType.Split(new Char[] { ';' });
                // Only a multipart type yields a boundary; any other type returns null. A
                // multipart type with no ';' part throws IndexOutOfRangeException at split1[1].
                if (split1[0].Trim().ToLower() == "multipart/form-data")
                {
                    // 分解 boundary; 
                    string[] split2 = split1[1].Split(new Char[] { '=' });
                    // For "multipart/form-data; boundary=abc", split2 is [" boundary","abc"], so
                    // this returns "--abc".
                    string boundary = "--" + split2[1];
                    return boundary;
                }
                return null;
            }
        }
        public string ContentType
        {

            get
            {
                // Outside an ASP.NET request, the fixed multipart value below is used.
                if (HttpContext.Current == null)
                    return "multipart/form-data; boundary=-----------------------------7d5b915500cee";
                return HttpContext.Current.Request.ContentType;
            }
        }

        public byte[] CreateFieldData(string fieldName, string fieldValue)
        {
            // With Boundary "--abc", field "n" and value "x", this gives
            // "--abc\r\nContent-Disposition: form-data; name=\"n\"\r\n\r\nx\r\n".
            string item = Boundary + "\r\n" +
                               "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}\r\n";
            string itemValue = string.Format(item, fieldName, fieldValue);
            byte[] formItemBytes = encoding.GetBytes(itemValue);
            return formItemBytes;
        }

        public byte[] CreateFieldData(string fieldName, string filename, string contentType, byte[] fileBytes)
        {
            string boundaryEnd = "\r\n";
            // A file part carries both the field name and the file name, and states its own
            // content type before the blank line.
            string item = Boundary + "\r\n" +
                               "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + "\r\n" +
                               "Content-Type: {2}\r\n\r\n";
            string itemValue = string.Format(item, fieldName, filename, contentType);
            byte[] formItemBytes = encoding.GetBytes(itemValue);
            byte[] endBoundaryBytes = encoding.GetBytes(boundaryEnd);

            // The layout is header, then file bytes, then a line-break tail. A 100-byte header with
            // a 1000-byte file gives 1102 bytes.
            byte[] bytes = new byte[formItemBytes.Length + fileBytes.Length + endBoundaryBytes.Length];
            formItemBytes.CopyTo(bytes, 0);
            fileBytes.CopyTo(bytes, formItemBytes.Length);

            endBoundaryBytes.CopyTo(bytes, formItemBytes.Length + fileBytes.Length);

            return bytes;

        }
    }
}
