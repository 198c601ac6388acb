/*
 * Describes a resource's metadata as nested parts: file, thumbnail and preview URLs; general,
 * lifecycle, property, security, statistics and date sections; and a tag list. The constructor
 * fills every one of these members, so a new instance has no null member at the top level.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;

using Model;
using Utils;
using Logger;

namespace Model
{
    [Serializable]
    public class ResourceMetaData
    {
        public ResourceMetaData()
        {
            Thumbnail_url = string.Empty;
            File_url = string.Empty;
            Preview_url = string.Empty;
            General = new ResourceGeneral();
            Lifecycle = new ResourceLifecycle();
            Properties = new ResourceProperties();
            Security = new ResourceSecurity();
            Statistics = new ResourceStatistics();
            Date = new ResourceDate();
            tags = new List<string>();
        }


        public string Thumbnail_url { get; set; }
        public string File_url { get; set; }
        public string Preview_url { get; set; }
        public ResourceGeneral General { get; set; }
        public ResourceLifecycle Lifecycle { get; set; }
        public ResourceProperties Properties { get; set; }
        public ResourceSecurity Security { get; set; }
        public ResourceStatistics Statistics { get; set; }
        public ResourceDate Date { get; set; }
        public List<string> tags { get; set; }
    }

    #region Classes

    [Serializable]
    public class ResourceDate
    {
        /// <summary>
        /// Leaves all three time strings null; they are plain text, not DateTime values.
        /// </summary>
        public ResourceDate()
        {

        }

        
        public string CreateTime { get; set; }
        public string UploadTime { get; set; }
        public string LastModified { get; set; }
    }

    [Serializable]
    public class ResourceLifecycle
    {
        public ResourceLifecycle()
        {
            // Both status strings default to "1", while CurVersion stays null.
            Auditstatus = "1";
            CurStatus = "1";
        }

        public string Auditstatus { get; set; }
        public string CurStatus { get; set; }
        public string CurVersion { get; set; }
    }
    #endregion
}
