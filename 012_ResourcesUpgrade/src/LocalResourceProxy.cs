/*
 * Reads and updates resource index rows in a SQLite database for one resource category, and maps
 * them to ResourceIndex objects whose file paths point under a local resource folder. The
 * constructor first adds any missing ResourceFile or Checksum column to the Resources table,
 * retrying up to five times. Query methods run SQL from LocalResourceDb and pass each row through
 * DatReaderToIndex. That method copies the columns, derives the folder with GetResourcePath, fills
 * in missing file, thumbnail and descriptor paths, and then lets the index correct itself. The
 * three update methods bind named parameters and clear the list in finally blocks.
 */
using Model;
using Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;

namespace ResourcesUpgrade
{
    public class LocalResourceProxy
    {
        private Object transactionObj;

        // 资源数据库对象.
        protected IDBAccess dbConnection;

        /// <summary>
        /// The category every lookup and update of this instance is bound to; it is stamped onto
        /// each loaded index.
        /// </summary>
        protected ResourceCategory category;

        /// <summary>
        /// Root folder under which GetResourcePath and GetResourceTreeFile build their paths.
        /// </summary>
        protected string resLocation;

        /// <summary>
        /// Leaves dbConnection and resLocation null and category at its default value; dbConnection
        /// is protected, so a derived class must set it before any database method is called.
        /// </summary>
        public LocalResourceProxy()
        {
            transactionObj = new Object();
        }

        public LocalResourceProxy(ResourceCategory category, string resourceLocation, IDBAccess dbConnection)
        {
            transactionObj = new Object();
            this.category = category;
            resLocation = resourceLocation;
            this.dbConnection = dbConnection;

            // FixOldDatabase is tried up to five times, with the error logged and a 100 ms pause
            // after each failure. Only success reaches break. After a fifth failure the loop
            // simply ends, and the constructor returns with the columns possibly still missing.
            for (int j = 0; j < 5; j++)
            {
                try
                {
                    this.FixOldDatabase(this.dbConnection);
                }
                catch (Exception e)
                {
                    LogUtil.Log.Error(e);
                    Thread.Sleep(100);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Changing this affects only paths computed afterwards; indexes already loaded keep the
        /// paths built from the old root.
        /// </summary>
        public string ResourceLocation
        {
            get
            {
                return resLocation;
            }
            set
            {
                resLocation = value;
            }
        }

        public ResourceCategory Category
        {
            get
            {
                return category;
            }
            // Private setter: the category cannot change after construction from outside the
            // class.
            private set
            {
                category = value;
            }
        }

        /// <summary>
        /// The row is matched by resourceInfo.ID and this proxy's category, and Usage is bound as
        /// the enum's integer in text form.
        /// </summary>
        public void UpdateResourceIndexInfo(string id, ResourceIndex resourceInfo)
        {
            string paramsList = string.Empty;
            try
            {
                paramsList = dbConnection.InitParamtersList();
                dbConnection.AddParamter(paramsList, "@ID", resourceInfo.ID, DbType.AnsiStringFixedLength);
                dbConnection.AddParamter(paramsList, "@Category", ((int)category).ToString(), DbType.AnsiStringFixedLength);
                dbConnection.AddParamter(paramsList, "@Usage", ((int)resourceInfo.Usage).ToString(), DbType.AnsiStringFixedLength);
                dbConnection.AddParamter(paramsList, "@ResourceFile", resourceInfo.ResourceFile, DbType.String);
                // The checksum comes from ViewData["checksum"], which DatReaderToIndex fills, so
                // an index read and then written back keeps its checksum. It is cleared to an
                // empty string when the key is absent.
                if (resourceInfo.ViewData != null && resourceInfo.ViewData.ContainsKey("checksum"))
                {
                    dbConnection.AddParamter(paramsList, "@Checksum", resourceInfo.ViewData["checksum"], DbType.String);
                }
                else
                {
                    dbConnection.AddParamter(paramsList, "@Checksum", "", DbType.String);
                }
                string updateResSql = @"Update Resources Set 
                [Usage] = @Usage,
                [ResourceFile] = @ResourceFile,
                [Checksum] = @Checksum
              Where [ID] = @ID And [Category] = @Category";
                dbConnection.ExecuteSql(updateResSql, paramsList);
            }
            finally
            {
                // Runs even when ExecuteSql throws, so the bound parameters never carry over into
                // the next statement.
                dbConnection.ParamtersClear(paramsList);
            }
        }
        public void UpdatePackResourceIndexInfo(ResourceIndex resourceInfo)
        {
            string paramsList = string.Empty;
            try
            {
                paramsList = dbConnection.InitParamtersList();
                dbConnection.AddParamter(paramsList, "@ID", resourceInfo.ID, DbType.AnsiStringFixedLength);
                dbConnection.AddParamter(paramsList, "@Category", ((int)category).ToString(), DbType.AnsiStringFixedLength);
                // Package updates always store CardPackage usage, whatever usage the index has.
                dbConnection.AddParamter(paramsList, "@Usage", ((int)ResourceUsage.CardPackage).ToString(), DbType.AnsiStringFixedLength);
                dbConnection.AddParamter(paramsList, "@ResourceFile", resourceInfo.ResourceFile, DbType.String);
                if (resourceInfo.ViewData != null && resourceInfo.ViewData.ContainsKey("checksum"))
                {
                    dbConnection.AddParamter(paramsList, "@Checksum", resourceInfo.ViewData["checksum"], DbType.String);
                }
                else
                {
                    dbConnection.AddParamter(paramsList, "@Checksum", "", DbType.String);
                }
                string updateResSql = @"Update Resources Set
                [Usage] = @Usage,
                [ResourceFile] = @ResourceFile,
                [Checksum] = @Checksum
              Where [ID] = @ID And [Category] = @Category";

                dbConnection.ExecuteSql(updateResSql, paramsList);
            }
            finally
            {
                dbConnection.ParamtersClear(paramsList);
            }
        }
        /// <summary>
        /// Writes the resource title as its keyword into every ResourceKeywords row with that ID,
        /// across all categories.
        /// </summary>
        public void UpdateResourceKeyword(ResourceIndex resourceInfo)
        {
            string paramsList = string.Empty;
            try
            {
                paramsList = dbConnection.InitParamtersList();
                dbConnection.AddParamter(paramsList, "@ID", resourceInfo.ID, DbType.AnsiStringFixedLength);
                dbConnection.AddParamter(paramsList, "@Keyword", resourceInfo.Title, DbType.AnsiStringFixedLength);
                dbConnection.ExecuteSql(LocalResourceDb.UPDATE_RESOURCE_Keyword, paramsList);
            }
            finally
            {
                dbConnection.ParamtersClear(paramsList);
            }
        }
        /// <summary>
        /// Filters on queryParams.PackageCode only, across all categories. A null code becomes an
        /// empty string, which selects the rows whose PackageCode is empty.
        /// </summary>
        public List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, int page = -1, int pageSize = 20)
        {
            string sql = "select * from Resources where PackageCode='" + LocalResourceDb.ReplaceQuotes(queryParams.PackageCode ?? string.Empty) + "'";

            List<ResourceIndex> resultList = new List<ResourceIndex>();
            using (SQLiteDataReader dataReader = dbConnection.QuerySql(sql))
            {
                while (dataReader.Read())
                {
                    ResourceIndex tmpIndex = this.DatReaderToIndex(dataReader);
                    resultList.Add(tmpIndex);
                }
            }

            return resultList;
        }

        public List<ResourceIndex> QueryPackageList(ResourceCategory category)
        {
            // Uses the category argument for the filter, but DatReaderToIndex still stamps this
            // proxy's category onto each result.
            string sql = string.Format(LocalResourceDb.QUERY_PACKAGES, ((int)category).ToString(), ((int)ResourceType.Package).ToString());
            List<ResourceIndex> resultList = new List<ResourceIndex>();
            using (SQLiteDataReader dataReader = dbConnection.QuerySql(sql))
            {
                while (dataReader.Read())
                {
                    ResourceIndex tmpIndex = this.DatReaderToIndex(dataReader);
                    resultList.Add(tmpIndex);
                }
            }

            return resultList;
        }

        public ResourceIndex GetResourceIndex(string id)
        {
            // A null id becomes an empty string; the first matching row in this category is
            // returned, or null when there is none.
            string sql = string.Format(LocalResourceDb.QUERY_RESOURCE, LocalResourceDb.ReplaceQuotes(id ?? string.Empty), (int)category);
            using (SQLiteDataReader dataReader = dbConnection.QuerySql(sql))
            {
                if (dataReader.Read())
                {
                    ResourceIndex resultIndex = this.DatReaderToIndex(dataReader);
                    return resultIndex;
                }
            }
            return null;
        }

        public string GetResourceFile(string id, string saveToFile, OnResourceProgress onProgress, object userData = null)
        {
            // Returns the stored ResourceFile when that file exists. Otherwise it builds a path in
            // the folder GetResourcePath computes, named after the resource's Code. The id must
            // exist in this category, because a missing row makes GetResourceIndex return null and
            // the next line throw.
            bool isCard = false;
            Hashtable m_userData = null;
            if (userData is Hashtable)
            {
                m_userData = userData as Hashtable;
                // When userData is a Hashtable it must hold a bool under IsCard; a missing entry
                // or a value of another type makes this cast throw.
                isCard = (bool)m_userData["IsCard"];
            }
            ResourceIndex result = GetResourceIndex(id);
            string resFile = result.ResourceFile;
            if (File.Exists(resFile))
            {
                return resFile;
            }

            int ind = resFile.LastIndexOfAny(new char[] { '\\', '/' });
            if (ind > -1)
            {
                resFile = resFile.Substring(ind + 1);
            }
            // Cards are named Code plus .card, e.g. R1.card; other resources get Code plus the
            // extension GetResourceExt returns.
            if (isCard)
            {
                resFile = result.Code + ".card";
            }
            else
            {
                resFile = result.Code + result.GetResourceExt();
            }
            return Path.Combine(this.GetResourcePath(result), resFile);
        }

        /// <summary>
        /// 判断资源名称是否存在，如果存在则添加一个自增的量"_1"
        /// </summary>
        /// <param name="resourceInfo"></param>
        private void CheckRenameResource(ResourceIndex resourceInfo)
        {
            // Packages are never renamed.
            if (resourceInfo.ResourceType == ResourceType.Package)
            {
                return;
            }
            // The base title drops its extension so numbered names can be built as base_n plus
            // ext.
            string title = Path.GetFileNameWithoutExtension(resourceInfo.Title);
            ResourceQueryParams query = new ResourceQueryParams();
            query.Title = title;
            query.MatchKeyword = false;
            int totalCount = 0;
            List<ResourceIndex> nameIndex = this.QueryResourceList(query, ref totalCount);
            if (nameIndex.Count > 0)
            {
                int index = 1;
                string newTitle = resourceInfo.Title;
                string ext = Path.GetExtension(resourceInfo.Title);
                bool foundName;
                // Each pass restarts the scan after a rename, until no existing title equals the
                // candidate, ignoring case. With existing titles a.txt and a_1.txt, the first pass
                // turns a.txt into a_1.txt, the second turns that into a_2.txt, and the third
                // finds no match.
                do
                {
                    foundName = false;
                    for (int i = 0; i < nameIndex.Count; i++)
                    {
                        if (nameIndex[i].Title.Equals(newTitle, StringComparison.CurrentCultureIgnoreCase))
                        {
                            newTitle = string.Format("{0}_{1}{2}", title, index, ext);
                            index++;
                            foundName = true;
                            break;
                        }
                    }
                } while (foundName);
                resourceInfo.Title = newTitle;
            }
        }

        private string GetResourcePath(ResourceIndex index)
        {
            // Builds resLocation\Book\Unit\Course\Package\Code\, using 00 for an empty book or
            // unit code. Book B1, unit U2, empty course, package P9 and code C5 give
            // resLocation\B1\U2\P9\C5\. With an empty unit and course as well, the result is
            // resLocation\B1\00\00\P9\C5\. A null Book throws.
            if (index.Book == null)
            {
                throw new ArgumentException("Book index information is null.");
            }
            BookIndex temp_book_index = index.Book;
            if (temp_book_index == null)
            {
                temp_book_index = new BookIndex();
            }

            StringBuilder sb = new StringBuilder();
            string path;
            if (!string.IsNullOrEmpty(temp_book_index.Code))
            {
                path = Path.Combine(resLocation, index.Book.Code);
            }
            else
            {
                path = Path.Combine(resLocation, "00");
            }

            // 单元.
            if (!string.IsNullOrEmpty(index.Unit))
            {
                sb.Append(index.Unit).Append("\\");
            }
            else
            {
                sb.Append("00").Append("\\");
            }

            // 课.
            if (!string.IsNullOrEmpty(index.Course))
            {
                sb.Append(index.Course).Append("\\");
            }
            else if (string.IsNullOrEmpty(index.Unit))
            {
                sb.Append("00").Append("\\");
            }

            if (!string.IsNullOrEmpty(index.PackageCode))
            {
                sb.Append(index.PackageCode).Append("\\");
            }
            else
            {
                // Without a package code the index's own ID names the folder, and
                // MakeResourceID(false) runs first, which can change the ID on the passed index.
                index.MakeResourceID(false);
                sb.Append(index.ID).Append("\\");
            }
            // Package folders end at the package level; other resources get one more level named
            // after their own code.
            if (index.ResourceType != ResourceType.Package && !string.IsNullOrEmpty(index.Code))
            {
                sb.Append(index.Code).Append("\\");
            }
            return Path.Combine(path, sb.ToString());
        }

        private bool IsTableExists(string tableName)
        {
            SQLiteDataReader dataReader = null;
            try
            {
                // The query counts sqlite_master rows, so the result is true only for a count that
                // is non-empty and not 0. Any exception is logged and yields false, and the reader
                // is closed in every case.
                string sql = string.Format(LocalResourceDb.IS_TABLE_EXISTS, LocalResourceDb.ReplaceQuotes(tableName ?? string.Empty));
                dataReader = dbConnection.QuerySql(sql);
                if (dataReader == null)
                {
                    return false;
                }
                string result;
                if (dataReader.Read())
                {
                    result = dataReader["IsExists"].ToString();
                    return !(string.IsNullOrEmpty(result) || "0".Equals(result));
                }
            }
            catch (Exception e)
            {
                LogUtil.Log.Error(string.Format("IsTableExists Error ex.StackTrace:{0}\r\n TableName:{1}",
                    e.StackTrace, tableName), e);
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return false;
        }

        private ResourceIndex DatReaderToIndex(SQLiteDataReader dataReader)
        {
            // Each named column must exist in the row. The Size, ResourceType and Usage values
            // must convert to int, or the conversion throws.
            ResourceIndex tmpResult = new ResourceIndex();
            tmpResult.ViewData = new Hashtable();
            tmpResult.ID = dataReader["ID"].ToString();
            tmpResult.Code = dataReader["Code"].ToString();
            tmpResult.PackageCode = dataReader["PackageCode"].ToString();
            tmpResult.Version = dataReader["Version"].ToString();
            tmpResult.CreateTime = dataReader["CreateTime"].ToString();
            tmpResult.LastModified = dataReader["LastModified"].ToString();

            tmpResult.ResourceType = (ResourceType)Convert.ToInt32(dataReader["ResourceType"]);
            // Category comes from this proxy, not from the row.
            tmpResult.Category = this.category;
            tmpResult.Usage = (ResourceUsage)Convert.ToInt32(dataReader["Usage"]);
            tmpResult.Title = dataReader["Title"].ToString();
            tmpResult.Keywords = dataReader["Keywords"].ToString();
            tmpResult.Author = dataReader["Author"].ToString();
            tmpResult.Book.Grade = dataReader["Grade"].ToString();
            tmpResult.Book.Subject = dataReader["Subject"].ToString();
            tmpResult.Book.Volumn = dataReader["Volumn"].ToString();
            tmpResult.Book.Publisher = dataReader["Publisher"].ToString();
            tmpResult.Book.Code = dataReader["Book"].ToString();
            tmpResult.Unit = dataReader["Unit"].ToString();
            tmpResult.Course = dataReader["Course"].ToString();

            // A NULL Size reads as empty text and becomes 0.
            tmpResult.Size = string.IsNullOrEmpty(dataReader["Size"].ToString()) ? 0 : Convert.ToInt32(dataReader["Size"]);
            tmpResult.Description = dataReader["Description"].ToString();
            tmpResult.ResourceFile = dataReader["ResourceFile"].ToString();
            tmpResult.ViewData["checksum"] = dataReader["Checksum"].ToString();
            // Paths are filled before AutoFixInfor runs, so they are derived from the ID and code
            // as they were read.
            SetResourcePathInfo(category, tmpResult, GetResourcePath(tmpResult));
            tmpResult.AutoFixInfor(category); // 自动修正资源ID和编码.
            return tmpResult;
        }

        /// <summary>
        /// Only paths that do not point to an existing file are replaced, so stored files that are
        /// present keep their location.
        /// </summary>
        private static void SetResourcePathInfo(ResourceCategory category, ResourceIndex indexInfo, string targetPath)
        {
            if (string.IsNullOrEmpty(targetPath))
            {
                return;
            }

            if (!File.Exists(indexInfo.ResourceFile))
            {
                // The rebuilt resource file keeps the extension of the stored path.
                indexInfo.MakeResourceFile(targetPath, Path.GetExtension(indexInfo.ResourceFile));
            }
            if (!File.Exists(indexInfo.Thumbnail))
            {
                // The thumbnail and the descriptor are expected beside the resource, as
                // Code_Thumbnail.jpg and index.xml.
                indexInfo.Thumbnail = Path.Combine(targetPath, indexInfo.Code + "_Thumbnail.jpg");
            }
            if (!File.Exists(indexInfo.ResourceDescriptor))
            {
                indexInfo.ResourceDescriptor = Path.Combine(targetPath, "index.xml");
            }
        }

        private bool ResourceTreeExists(string name)
        {
            try
            {
                // A null name makes ReplaceQuotes throw inside the try, so it ends as false; any
                // query error does the same.
                string sql = string.Format(LocalResourceDb.QUERY_RESOURCE_TREE, LocalResourceDb.ReplaceQuotes(name));
                SQLiteDataReader dataReader = dbConnection.QuerySql(sql);

                return dataReader.HasRows;
            }
            catch
            {
                return false;
            }
        }

        private string GetResourceTreeFile(string name)
        {
            // Tree files live at resLocation\resourcetree\name.tree.
            return Path.Combine(resLocation,
                "resourcetree", name + ".tree");
        }

        private void FixOldDatabase(IDBAccess iDBAccess)
        {
            bool hasResourceFile = false;
            bool hasChecksum = false;
            SQLiteDataReader dataReader = iDBAccess.QuerySql("PRAGMA table_info('Resources')");
            while (dataReader.Read())
            {
                string fieldName = dataReader["name"].ToString().ToLower();
                if (fieldName == "resourcefile")
                {
                    hasResourceFile = true;
                    continue;
                }
                if (fieldName == "checksum")
                {
                    hasChecksum = true;
                    continue;
                }
            }
            if (!hasResourceFile)
            {
                // Each missing column is added on its own, so a database that lacks only one of
                // them gets just that one.
                iDBAccess.ExecuteSql("ALTER TABLE Resources ADD ResourceFile NCHAR(256)");
            }
            if (!hasChecksum)
            {
                iDBAccess.ExecuteSql("ALTER TABLE Resources ADD Checksum NCHAR(64)");
            }
        }
    }

}
