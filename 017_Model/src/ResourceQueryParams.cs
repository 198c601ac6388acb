/*
 * Collects the parameters of a resource query: the fields to match, the fields to exclude, the
 * sort order, whether resource URLs are wanted and the thumbnail size. The flat properties such as
 * Grade or Keyword are shortcuts that read and write QueryFields. They hold no data of their own
 * and follow whatever object QueryFields currently points to.
 */
using System;
using System.Collections.Generic;

using Model;

namespace Model
{
    public class ResourceQueryParams
    {
        public ResourceQueryParams()
        {
            QueryFields = new ResourceQueryFields();
            ExcludeFields = new ResourceQueryFields();
            // Of the exclusion fields, only Status is given a value here, the empty string; the
            // other ExcludeFields members keep whatever ResourceQueryFields itself sets.
            ExcludeFields.Status = "";
            this.OrderField = "";
            // Results default to descending order with no order field named, and the requested
            // thumbnail is 100 wide by 140 high.
            OrderBy = "desc";
            WithResourceUrl = false;
            ThumbnailSize = new QueryThumbnailSize();
            ThumbnailSize.width = 100;
            ThumbnailSize.height = 140;
        }

        #region queryFields Binding
        /// <summary>
        /// Every property in this region forwards to QueryFields, never to ExcludeFields. If
        /// QueryFields is set to null, reading or writing any of them throws a
        /// NullReferenceException.
        /// </summary>
        public string BelongToDirectory
        {
            get { return QueryFields.BelongToDirectory; }
            set { QueryFields.BelongToDirectory = value; }
        }
        public List<ResourceType> ResourceType
        {
            get { return QueryFields.ResourceType; }
            set { QueryFields.ResourceType = value; }
        }
        public List<ResourceUsage> Usages
        {
            get { return QueryFields.Usages; }
            set { QueryFields.Usages = value; }
        }
        public string PackageCode
        {
            get { return QueryFields.PackageCode; }
            set { QueryFields.PackageCode = value; }
        }
        public string Status
        {
            get { return QueryFields.Status; }
            set { QueryFields.Status = value; }
        }
        public string Version
        {
            get { return QueryFields.Version; }
            set { QueryFields.Version = value; }
        }
        public string Grade
        {
            get { return QueryFields.Grade; }
            set { QueryFields.Grade = value; }
        }
        public string Subject
        {
            get { return QueryFields.Subject; }
            set { QueryFields.Subject = value; }
        }
        public string Volumn
        {
            get { return QueryFields.Volumn; }
            set { QueryFields.Volumn = value; }
        }
        public string Publisher
        {
            get { return QueryFields.Publisher; }
            set { QueryFields.Publisher = value; }
        }
        public string Book
        {
            get { return QueryFields.Book; }
            set { QueryFields.Book = value; }
        }
        public string Unit
        {
            get { return QueryFields.Unit; }
            set { QueryFields.Unit = value; }
        }
        public string Course
        {
            get { return QueryFields.Course; }
            set { QueryFields.Course = value; }
        }
        public string User
        {
            get { return QueryFields.User; }
            set { QueryFields.User = value; }
        }
        public string Title
        {
            get { return QueryFields.Title; }
            set { QueryFields.Title = value; }
        }
        public string Keyword
        {
            get { return QueryFields.Keyword; }
            set { QueryFields.Keyword = value; }
        }
        public bool MatchKeyword
        {
            get { return QueryFields.MatchKeyword; }
            set { QueryFields.MatchKeyword = value; }
        }
        #endregion
        /// <summary>
        /// Replacing QueryFields switches the target of all the shortcut properties at once; values
        /// set through them earlier stay with the old object.
        /// </summary>
        public ResourceQueryFields QueryFields { get; set; }
        public ResourceQueryFields ExcludeFields { get; set; }
        public string OrderField { get; set; }
        public string OrderBy { get; set; }
        public bool WithResourceUrl { get; set; }
        public QueryThumbnailSize ThumbnailSize { get; set; }

    }
}
