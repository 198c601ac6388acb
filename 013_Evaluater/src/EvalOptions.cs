/*
 * Holds the settings for one evaluation as settable properties with fixed defaults, and can turn
 * them into JSON. A Hashtable of user fields is kept inside and can be reached either live through
 * GetUserFields or as a JSON string through UserFields.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Newtonsoft.Json;


namespace Evaluater
{
    [Serializable]
    public class EvalOptions
    {
        public EvalOptions()
        {

        }

        private int vadTimeOut = 0;


        public int VADTimeOut
        {
            get { return vadTimeOut; }
            set { vadTimeOut = value; }
        }

        private bool isAutoTracking = false;
        public bool AutoTracking
        {
            get { return isAutoTracking; }
            set { isAutoTracking = value; }
        }

        private string trackType = string.Empty;
        public string TrackType
        {
            get { return trackType; }
            set { trackType = value; }

        }

        private string rollback = string.Empty;
        public string GarbageRollback
        {
            get { return rollback; }
            set { rollback = value; }
        }

        public string EngineVersion { get; set; }

        public string EvalType { get; set; }

        private string id = "user";
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        private Hashtable userFields = new Hashtable();
        public string UserWav { get; set; }

        /// <summary>
        /// Returns the same table the object holds, not a copy, so edits made through it show up in
        /// UserFields and ToString.
        /// </summary>
        public Hashtable GetUserFields()
        {
            return userFields;
        }

        private static Regex r = new Regex("[a-z]:", RegexOptions.IgnoreCase);

        public string UserFields
        {

            get
            {
                if (userFields == null)
                {
                    return string.Empty;
                }
                return JsonConvert.SerializeObject(userFields);
            }
            // Null or whitespace input leaves the current table as it is, and any other text
            // replaces it wholesale with no merge. Text that is not valid JSON makes Json.NET
            // throw before the assignment. The literal null sets the table to null, after which
            // the getter returns an empty string.
            set
            {
                if (value == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(value.Trim()))
                {
                    return;
                }

                userFields = (Hashtable)JsonConvert.DeserializeObject(value, typeof(Hashtable));
            }
        }

        /// <summary>
        /// UserFields is a string property, so the user table appears inside this JSON as an
        /// escaped JSON string.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
