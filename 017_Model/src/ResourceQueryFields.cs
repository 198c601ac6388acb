/*
 * Carries filter values for a resource query: text fields for placement and metadata, optional
 * lists of types and usages, and a keyword flag. It also defines a plain width and height pair for
 * thumbnail size.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    public class ResourceQueryFields
    {
        /// <summary>
        /// Text filters start empty rather than null, the two lists start null, Status starts as
        /// "1" and MatchKeyword starts true.
        /// </summary>
        public ResourceQueryFields()
        {
           
            BelongToDirectory = "";
            ResourceType = null;
            Usages = null;
            PackageCode = "";
            Status = "1";
            Version = "";
            Grade = "";
            Subject = "";
            Volumn = "";
            Publisher = "";
            Book = "";
            Unit = "";
            Course = "";
            User = "";
            Title = "";
            Keyword = "";
            MatchKeyword = true;
        }

        

        public string BelongToDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// A list of types despite the singular name; null by default.
        /// </summary>
        public List<ResourceType> ResourceType
        {
            get;
            set;
        }

        /// <summary>
        /// Null by default, like ResourceType.
        /// </summary>
        public List<ResourceUsage> Usages
        {
            get;
            set;
        }

        public string PackageCode
        {
            get;
            set;
        }

       
        public string Status
        {
            get;
            set;
        }
        public string Version
        {
            get;
            set;
        }

        public string Grade
        {
            get;
            set;
        }

        public string Subject
        {
            get;
            set;
        }

        public string Volumn
        {
            get;
            set;
        }
        public string Publisher
        {
            get;
            set;
        }
        public string Book
        {
            get;
            set;
        }
        public string Unit
        {
            get;
            set;
        }

        
        public string Course
        {
            get;
            set;
        }

        public string User
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string Keyword
        {
            get;
            set;
        }

        public bool MatchKeyword
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds public fields that are both 0 until set; the constructor does nothing.
    /// </summary>
    public class QueryThumbnailSize
    {
        public QueryThumbnailSize()
        { }

        public int width;
        public int height; 
    }
}
