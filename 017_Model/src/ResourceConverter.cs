/*
 * Static conversions between the local ResourceIndex model and the platform's ResourceMetaData
 * record, plus a reduced BookIndex built from that record. Single-valued index fields go into
 * one-element metadata lists on the way out and are read back from the first list entry on the way
 * in. Directory lists travel locally as comma text. Usage and resource type share one Type list
 * and are separated again on the way back by looking the values up in two maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace Model
{
    public class ResourceConverter
    {
        /// <summary>
        /// 转换资源元素为资源平台的ResourceMetaData
        /// </summary>
        /// <param name="resourceIndex">资源元素</param>
        /// <returns>资源平台注册信息对象ResourceMetaData结构</returns>
        public static ResourceMetaData ResourceIndexToResourceMetaData(ResourceIndex resourceIndex)
        {
            // Relies on the new record's property lists already existing, since values are
            // appended to them rather than assigned.
            ResourceMetaData resourceMetaData = new ResourceMetaData();
            resourceMetaData.Properties.Book.Add(resourceIndex.BookCode);
            resourceMetaData.Properties.Unit.Add( resourceIndex.Unit);
            resourceMetaData.Properties.Course.Add(resourceIndex.Course);
            resourceMetaData.Properties.ResPackage.Add(resourceIndex.PackageCode);
            // Usage is written to Type before resource type. A usage or type missing from its map
            // makes the dictionary indexer throw KeyNotFoundException, which is not caught here.
            resourceMetaData.Properties.Type.Add(ResourceTypeMap.ReourcesUsageMap[resourceIndex.Usage]);
            resourceMetaData.Properties.Type.Add(ResourceTypeMap.ResourceTypesMap[resourceIndex.ResourceType]);
            // Comma text is split, e.g. "a,b" gives ["a","b"] and "" gives one empty entry. The
            // reverse conversion joins the list with commas again.
            resourceMetaData.Properties.BelongtoDirectroy.AddRange(resourceIndex.BelongToDirectory.Split(','));
            resourceMetaData.Date.CreateTime = resourceIndex.CreateTime;
            resourceMetaData.Date.LastModified = resourceIndex.LastModified;
            resourceMetaData.Date.UploadTime = resourceIndex.UploadTime;
            resourceMetaData.General.Title = resourceIndex.Title;
            resourceMetaData.General.Creator = resourceIndex.Author;
            resourceMetaData.General.Description = resourceIndex.Description;
            resourceMetaData.General.ID = resourceIndex.ID;
            // Source travels only through ViewData; without a Source key the platform gets an
            // empty string.
            resourceMetaData.General.Source = resourceIndex.ViewData.Contains("Source") ? resourceIndex.ViewData["Source"].ToString() : string.Empty;
            resourceMetaData.Lifecycle.Auditstatus = resourceIndex.Status;
            resourceMetaData.Lifecycle.CurVersion = resourceIndex.Version;
            resourceMetaData.Thumbnail_url = resourceIndex.Thumbnail;
            return resourceMetaData;
        }

        /// <summary>
        /// 转换资源平台的ResourceMetaData到资源元素
        /// </summary>
        /// <param name="resourceMetaData">资源平台的ResourceMetaData元素</param>
        /// <returns>资源元素</returns>
        public static ResourceIndex ResourceMetaDataToResourceIndex(ResourceMetaData resourceMetaData)
        {
            // Any exception below is logged, and the partly filled index is still returned, so
            // callers get an object even when conversion stops midway.
            ResourceIndex resourceIndex = new ResourceIndex();
            try
            {
                // FirstOrDefault gives null for an empty list, so an absent book, grade, publisher
                // or subject leaves that field null.
                resourceIndex.Book.Code = resourceMetaData.Properties.Book.FirstOrDefault();
                resourceIndex.Book.Grade = resourceMetaData.Properties.Grade.FirstOrDefault();
                resourceIndex.Book.ID = resourceMetaData.General.ID;
                resourceIndex.Book.Publisher = resourceMetaData.Properties.Publisher.FirstOrDefault();
                resourceIndex.Book.Subject = resourceMetaData.Properties.Subject.FirstOrDefault();
                resourceIndex.Thumbnail = resourceMetaData.Thumbnail_url;
                resourceIndex.Preview = resourceMetaData.Preview_url;
                resourceIndex.FileUrl = resourceMetaData.File_url;
                resourceIndex.Book.Title = resourceMetaData.General.Title;
                resourceIndex.Book.Volumn = resourceMetaData.Properties.Volumn.FirstOrDefault();
                resourceIndex.Title = resourceMetaData.General.Title;
                // Size takes the byte length reported by the platform.
                resourceIndex.Size = resourceMetaData.General.Length;
                resourceIndex.Author = resourceMetaData.General.Creator;
                resourceIndex.BelongToDirectory = string.Join(",", resourceMetaData.Properties.BelongtoDirectroy);
                // BookCode and Code both take the first book code.
                resourceIndex.BookCode = resourceMetaData.Properties.Book.FirstOrDefault();
                resourceIndex.Code = resourceMetaData.Properties.Book.FirstOrDefault();
                resourceIndex.Course = resourceMetaData.Properties.Course.FirstOrDefault();
                resourceIndex.Description = resourceMetaData.General.Description;
                resourceIndex.ID = resourceMetaData.General.ID;
                resourceIndex.PackageCode = resourceMetaData.Properties.ResPackage.FirstOrDefault();
                // Mirrors the forward direction: ViewData only gets Source when the platform sent
                // a non-empty one.
                if (!string.IsNullOrEmpty(resourceMetaData.General.Source))
                {
                    resourceIndex.ViewData.Add("Source", resourceMetaData.General.Source);
                }
                // Builds the local file name from ID and extension, e.g. ID r1 and Extension mp4
                // give r1.mp4. A null extension gives r1. with a trailing dot.
                resourceIndex.ResourceFile = string.Format("{0}.{1}", resourceMetaData.General.ID, resourceMetaData.General.Extension);
                // Takes the last Type entry that appears among this map's values (the resource type
                // is written after the usage, whose kind may also be a value here) and returns its
                // key. If nothing matches, FirstOrDefault yields a default pair whose Key is the
                // key type's default.
                resourceIndex.ResourceType = ResourceTypeMap.ResourceTypesMap.FirstOrDefault(p => p.Value == resourceMetaData.Properties.Type.Where(type => ResourceTypeMap.ResourceTypesMap.Values.Contains(type)).LastOrDefault()).Key;
                // Usage takes the first Type entry found among the usage map values, while
                // resource type takes the last entry found among the type values. This matches the
                // order the forward conversion writes them.
                resourceIndex.Usage = ResourceTypeMap.ReourcesUsageMap.FirstOrDefault(p => p.Value == resourceMetaData.Properties.Type.Where(type => ResourceTypeMap.ReourcesUsageMap.Values.Contains(type)).FirstOrDefault()).Key;
               
            }
            catch (Exception e)
            {
                Logger.Log.Error(string.Format("Convert ResourceMetaDataToResourceIndex error ! {0} ",e.Message.ToString()));
            }
            
          
            return resourceIndex;
        }

        /// <summary>
        /// 转换资源平台的ResourceMetaData到图书元素
        /// </summary>
        /// <param name="resourceMetaData">资源平台的ResourceMetaData元素</param>
        /// <returns>图书元素</returns>
        public static BookIndex ResourceMetaDataToBookIndex(ResourceMetaData resourceMetaData)
        {
            // Builds the book entry from the first value of each property list. ResourceCount is
            // fixed at 1, since one record is counted as one resource.
            return new BookIndex
            {
                Code = resourceMetaData.Properties.Book.FirstOrDefault(),
                Grade = resourceMetaData.Properties.Grade.FirstOrDefault(),
                ID = resourceMetaData.General.ID,
                Publisher = resourceMetaData.Properties.Publisher.FirstOrDefault(),
                ResourceCount = 1,
                Subject = resourceMetaData.Properties.Subject.FirstOrDefault(),
                Thumbnail = resourceMetaData.Thumbnail_url,
                Title = resourceMetaData.General.Title,
                Volumn = resourceMetaData.Properties.Volumn.FirstOrDefault()
            };
        }
    }
}
