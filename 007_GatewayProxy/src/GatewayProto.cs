/*
 * Defines the request parameter key names and wraps one gateway JSON response string. The
 * constructor parses the string once, and every property then reads the parsed tree again, looking
 * inside the top-level "result" object for its "error" and "data" members. A response counts as
 * valid when result.error exists, and as successful when that value reads "0". ErrorCode and Data
 * expose the code and the payload text. Parse failures are swallowed, so an empty or malformed
 * string simply gives an invalid object.
 */
using System;
using Newtonsoft.Json.Linq;

namespace GatewayProxy
{
    /// <summary>
    /// Holds the key strings used as request parameter names.
    /// </summary>
    public class ProtocolParameter
    {
        public const string Protocol_Para_Nonce = "nonce";
        public const string Protocol_Para_Timestamp = "timestamp";
        public const string Protocol_Para_Para = "para";
        public const string Protocol_Para_Sign = "sign";
        public const string Protocol_Para_Token = "token";
    }
    public class ProtocolObject
    {
        /// <summary>
        /// Response layout read here: the status sits at result.error and the payload at
        /// result.data.
        /// </summary>
        private const string Protocol_Name_Result = "result";
        private const string Protocol_Name_Error = "error";
        private const string Protocol_Name_Message = "msg";
        private const string Protocol_Name_Data = "data";

        private string _result;
        private bool _isValidProtocol;
        private JObject _scriptObject;
        private bool _isInvokeMethodSuccess;
        private string _errorMessage;
        private int _errorCode = -1;

        public ProtocolObject(string result)
         {
             _result = result;
             ParseProtocolResult(_result);
         }

        private JObject ProtocolRoot
        {
            get{
                if (_scriptObject == null)
                {
                    return null;
                }
                else
                {
                    // When there is no "result" member, root is null, and casting null to JObject
                    // also yields null.
                    JToken root = _scriptObject[Protocol_Name_Result];
                    return (JObject)root;
                }
            }
        }

        private void ParseProtocolResult(string result)
        {            
            if (string.IsNullOrEmpty(result))
            {
                return;
            }
            try
            {
                // JObject.Parse throws for text that is not a JSON object, such as "[1]" or "ok".
                // The empty catch then leaves _scriptObject null, so IsValidProtocol is false.
                object jObject = JObject.Parse(result);
                JObject script = (JObject)jObject;
                this._scriptObject = script;
            }
            catch (Exception)
            {  
            }
        }
        public bool IsValidProtocol
        {
            get {
                if (_scriptObject == null)
                {
                    _isValidProtocol = false;
                }
                else if (_scriptObject[Protocol_Name_Result] == null)
                {
                    _isValidProtocol = false;
                }
                else if (_scriptObject[Protocol_Name_Result][Protocol_Name_Error] == null)
                {
                    _isValidProtocol = false;
                }
                else if(_scriptObject[Protocol_Name_Result][Protocol_Name_Error] == null)
                {
                    _isValidProtocol = false;
                }
                else
                {
                    _isValidProtocol = true;
                }
                return _isValidProtocol;
            }
        }

        public bool IsInvokeMethodSuccess
        {
            get {
                if (!IsValidProtocol)
                {
                    return false;
                }
                if (ProtocolRoot == null)
                {
                    return false;
                }
                // JValue.ToString gives "0" for both a numeric 0 and a string "0", so
                // {"result":{"error":0}} and {"result":{"error":"0"}} both count as success.
                if (ProtocolRoot[Protocol_Name_Error].ToString() == "0")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public int ErrorCode
        { 
            get{
                if(IsInvokeMethodSuccess)
                {
                    return 0;
                }
                if (ProtocolRoot == null)
                {
                    return -1;
                }

                // For example, error 1003 returns 1003. Error text that is not an integer makes
                // int.Parse throw FormatException.
                return int.Parse(ProtocolRoot[Protocol_Name_Error].ToString());
            }
        }
       

        public string Data
        {
            get {
                if(ProtocolRoot == null)
                {
                    return null;
                }
                if (ProtocolRoot[Protocol_Name_Data] != null)
                {
                    // A string value comes back without quotes, while an object or array comes
                    // back as JSON text.
                    return ProtocolRoot[Protocol_Name_Data].ToString();
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
