/*
 * Keeps teaching resources on local disk, with their files in folders under the resource location
 * and their index data in an SQLite database. The folder for each resource is built from its book,
 * unit, course, package and code. Database rows in Resources and ResourceKeywords are always
 * filtered by the proxy's category. Saving pauses the mounted drive, backs up the old folder,
 * copies the new files and then writes keywords and the index row in one transaction. Deleting
 * removes the folder first and then the rows. Reading turns rows back into ResourceIndex objects
 * or parses index.xml descriptors into packages and objects, mounting .card or .scard files when
 * needed.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using Utils;
using Model;
using DokanLib;
using GatewayProxy;
using System.Data;
using System.Data.SQLite;

namespace ResourceIO
{
  /// <summary>
  /// 本地资源存取代理
  /// </summary>
  public class LocalResourceProxy : IResourceIO
  {
    /// <summary>
    /// Lock shared by SaveResource, SaveResourceIndexInfo and the database phase of DeleteResource,
    /// so only one thread at a time runs a transaction on the shared connection. C# locks are
    /// reentrant, so SaveResource can call SaveResourceIndexInfo while it already holds this lock.
    /// </summary>
    private object transactionObj;

    /// <summary>
    /// 构造函数
    /// </summary>
    public LocalResourceProxy()
    {
      // Only the lock is created here. Category keeps its default value and resLocation and
      // dbConnection stay null, so path and database methods cannot work until these are given
      // values.
      transactionObj = new object();
    }
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="category">资源类别</param>
    /// <param name="resourceLocation">资源位置</param>
    /// <param name="dbConnection">数据库连接</param>
    public LocalResourceProxy(ResourceCategory category, string resourceLocation, IDBAccess dbConnection)
    {
      transactionObj = new object();
      this.category = category;
      this.resLocation = resourceLocation;
      this.dbConnection = dbConnection;
      // FixOldDatabase is tried up to five times, with a 100 ms pause after each failure. Each
      // failure is logged. If all five attempts throw, the constructor still returns and the table
      // keeps its old columns.
      for (int i = 0; i < 5; i++)
      {
        try
        {
          FixOldDatabase(dbConnection);
        }
        catch (Exception ex)
        {
          LogUtil.Log.Error(ex);
          System.Threading.Thread.Sleep(100);
          continue;
        }
        break;
      }
    }
    /// <summary>
    /// 资源位置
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
    /// <summary>
    /// 资源类别
    /// </summary>
    public ResourceCategory Category
    {
      get
      {
        return category;
      }
      private set
      {
        category = value;
      }
    }

    protected IDBAccess dbConnection;
    protected ResourceCategory category;
    protected string resLocation;

    public List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, string locationId, int page = -1, int pageSize = 20)
    {
      return null;
    }

    /// <summary>
    /// The category's SQL comes from LocalResourceDb. A page of zero or below returns every row. A
    /// positive page adds LIMIT/OFFSET, so page 3 with pageSize 20 reads rows 41 to 60. The total
    /// is only counted when paging and when the caller passes a negative totalCount, so later pages
    /// can reuse the count from the first call.
    /// </summary>
    public List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, int page = -1, int pageSize = 20)
    {
      string sqlQuery = LocalResourceDb.GetResourceQueryString(category, queryParams, page, pageSize);
      //获取总数
      if (page > 0 && totalCount < 0)
      {
        // The unpaged query is wrapped as a subquery, so the count covers every matching row
        // rather than one page. It has to run before the Limit clause is appended below.
        string countSql = string.Format("SELECT Count(ID) As TotalCount FROM ({0})", sqlQuery);
        using (var queryDr = dbConnection.QuerySql(countSql))
        {
          if (queryDr.Read())
          {
            totalCount = Convert.ToInt32(queryDr["TotalCount"]);
          }
          else
          {
            totalCount = 0;
          }
        }
      }
      if (page > 0)
      {
        // Offset is (page - 1) * pageSize, so page 1 starts at row 0. For example, page 2 with
        // pageSize 20 gives " Limit 20 Offset 20".
        string pageStr = string.Format(" Limit {0} Offset {1}", pageSize, (page - 1) * pageSize);
        sqlQuery += pageStr;
      }

      //执行查询
      List<ResourceIndex> resources = new List<ResourceIndex>();
      // Each row goes through DatReaderToIndex, which also fills in missing file paths and calls
      // AutoFixInfor. The list is empty, never null, when nothing matches.
      using (SQLiteDataReader dataReader = dbConnection.QuerySql(sqlQuery))
      {
        while (dataReader.Read())
        {
          //解析各项属性
          ResourceIndex index = DatReaderToIndex(dataReader);
          resources.Add(index);
        }
      }
      return resources;
    }

    public string QueryResourceUpdate(List<ResourceIndex> resources)
    {
      return string.Empty;
    }

    /// <summary>
    /// Matches the ID only within this proxy's category, so the same ID stored under another
    /// category is not found. Single quotes in the ID are doubled before the ID goes into the SQL
    /// text. Returns null when no row matches; otherwise the first row is converted.
    /// </summary>
    public ResourceIndex GetResourceIndex(string id)
    {
      string sql = string.Format("Select * From Resources Where [ID]='{0}' And [Category]='{1}'",
          CharacterEscapes(id), (int)category);
      using (SQLiteDataReader dataReader = dbConnection.QuerySql(sql))
      {
        if (dataReader.Read())
        {
          ResourceIndex indexInfo = DatReaderToIndex(dataReader);
          return indexInfo;
        }
      }
      return null;
    }

    /// <summary>
    /// Uses the same filter as GetResourceIndex but only checks HasRows and builds no index. Any
    /// query error is reported as false, so a database failure looks the same as a missing
    /// resource. SaveResourceIndexInfo relies on this result to choose between update and insert.
    /// </summary>
    public bool ResourceExists(string id)
    {
      try
      {
        string sql = string.Format("Select * From Resources Where [ID]='{0}' And [Category]='{1}'",
            CharacterEscapes(id), (int)category);
        SQLiteDataReader dataReader = dbConnection.QuerySql(sql);
        return dataReader.HasRows;
      }
      catch
      {
        return false;
      }
    }
    /// <summary>
    /// 资源是否存在
    /// </summary>
    /// <returns></returns>
    public bool ResourceExist()
    {
      // True when this category holds at least one row with any ID. No result row, or a count of
      // 0, gives false.
      string sql = string.Format("Select count([ID]) From Resources Where [Category]='{0}'",
          (int)category);
      SQLiteDataReader dataReader = dbConnection.QuerySql(sql);
      int result = 0;
      if (dataReader.Read())
      {
        result = Convert.ToInt32(dataReader[0]);
      }
      if (result <= 0)
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// 保存资源配置信息
    /// </summary>
    /// <param name="resourceIndex"></param>
    /// <param name="descriptorContent"></param>
    public void SaveResourceDescriptor(ResourceIndex resourceIndex, string descriptorContent)
    {
      string configFile;
      // GetResourcePath throws ArgumentException when the index has no Book, so a descriptor
      // cannot be saved for an index without book information.
      string targetPath = GetResourcePath(resourceIndex);
      if (resourceIndex.ResourceType == ResourceType.Package)
      {
        configFile = Path.Combine(targetPath, "index.xml");
      }
      else
      {
        configFile = Path.Combine(targetPath, resourceIndex.Code, "index.xml");

      }

      string xml = descriptorContent;
      // The content goes to the path held in ResourceDescriptor, replacing any existing file
      // (append is false), and is written with Encoding.Unicode, which is UTF-16.
      using (StreamWriter streamWriter = new StreamWriter(resourceIndex.ResourceDescriptor, false, System.Text.UnicodeEncoding.Unicode))
      {
        streamWriter.Write(xml);
        streamWriter.Close();
      }
    }
    /// <summary>
    /// 获取资源文件
    /// </summary>
    /// <param name="id"></param>
    /// <param name="saveToFile"></param>
    /// <returns></returns>
    public string GetResourceFile(string id, string saveToFile, OnResourceProgress onProgress, object userData = null)
    {
      // If the recorded ResourceFile exists on disk, that path is returned as it is and nothing
      // else happens.
      var resInfo = GetResourceIndex(id);
      var targetFile = resInfo.ResourceFile;
      if (File.Exists(targetFile))
        return targetFile;

      //在存储目录查找对应资源文件
      int i = targetFile.LastIndexOfAny(new char[] { '\\', '/' });
      if (i > -1)
      {
        targetFile = targetFile.Substring(i + 1);
      }
      // Otherwise the file name is rebuilt from Code plus GetResourceExt and placed in the folder
      // GetResourcePath computes. The result is returned without checking that the file exists.
      targetFile = resInfo.Code + resInfo.GetResourceExt();
      return Path.Combine(GetResourcePath(resInfo), targetFile);
    }
    /// <summary>
    /// 保存资源文件
    /// </summary>
    /// <param name="isoFileName"></param>
    /// <param name="resourceInfo"></param>
    /// <param name="onProgress"></param>
    /// <param name="userData"></param>
    /// <returns></returns>
    public string SaveResource(string isoFileName, ResourceIndex resourceInfo, OnResourceProgress onProgress = null, object userData = null)
    {
      //检查同名：目前仅对通用非公共使用资源类型进行同名资源管理
      if (category == ResourceCategory.UserDiy)
        CheckRenameResource(resourceInfo);

      // Only UserDiy resources get their title deduplicated before this point. Everything below
      // runs under transactionObj, so two saves cannot interleave their backup, copy and index
      // steps.
      lock (transactionObj)
      {
        // MakeResourceFile receives the target folder and the source file's extension. For
        // example, a source ending in .scard keeps .scard in the stored file name.
        var targetPath = GetResourcePath(resourceInfo);
        resourceInfo.MakeResourceFile(targetPath, Path.GetExtension(isoFileName));
        // The mount is paused for the folder that holds ResourceFile before any files are touched.
        // The finally block calls ResumeMount on every exit path, including failures.
        var diskLetter = Path.GetDirectoryName(resourceInfo.ResourceFile);
        var bak = string.Empty;
        try
        {
          //停止挂载资源盘符
          MountedResourceItem.PauseMount(diskLetter);
          if (Directory.Exists(targetPath))
          {
            // An existing folder is renamed to a sibling with ".bak" added, so
            // "D:\Res\B1\U1\P1\R1\" becomes "D:\Res\B1\U1\P1\R1.bak". A leftover backup is deleted
            // first because Directory.Move fails when the destination exists. A failed move is
            // only logged, and the save carries on.
            bak = targetPath.TrimEnd('\\') + ".bak";
            if (Directory.Exists(bak))
            {
              CommonFunction.DeleteDir(bak);
            }
            try
            {
              Directory.Move(targetPath, bak);
            }
            catch (Exception ex)
            {
              LogUtil.Log.Error(ex);
            }
          }
          //在目标目录保存资源文件，由于调用处的资源文件在临时目录，不会出现移动目录失败的情况
          var thumbnailPath = Path.Combine(targetPath, resourceInfo.Code + "_Thumbnail.jpg");
          // Recreates the target folder, which is now empty if the old one was moved to the
          // backup.
          Directory.CreateDirectory(targetPath);
          // The thumbnail is copied to "<Code>_Thumbnail.jpg" only if the source exists and is not
          // already that path, compared case-insensitively. File.Copy does not overwrite, so an
          // existing target throws; that error is logged and the save is not stopped.
          if (File.Exists(resourceInfo.Thumbnail)
              && !resourceInfo.Thumbnail.Equals(thumbnailPath, StringComparison.CurrentCultureIgnoreCase))
          {
            try
            {
              File.Copy(resourceInfo.Thumbnail, thumbnailPath);
            }
            catch (Exception ex)
            {
              LogUtil.Log.Error(ex);
            }
          }
          //确保资源文件在目标位置
          if (!resourceInfo.ResourceFile.Equals(isoFileName, StringComparison.CurrentCultureIgnoreCase))
          {
            // The resource file is copied only when the source differs from the target path.
            // Unlike the thumbnail copy, a failure here reaches the outer catch and aborts the
            // save.
            File.Copy(isoFileName, resourceInfo.ResourceFile);
          }
          //写入备注信息
          if (resourceInfo.ViewData == null)
            resourceInfo.ViewData = new Hashtable();
          // A checksum from the caller is kept. Otherwise the lowercase MD5 of the stored file is
          // put in ViewData, from where Add or Update writes it to the Checksum column.
          if (!resourceInfo.ViewData.ContainsKey("checksum"))
          {
            resourceInfo.ViewData["checksum"] = UADHelper.GetMD5(resourceInfo.ResourceFile).ToLower();
          }
          //保存资源索引信息
          SaveResourceIndexInfo(resourceInfo.ID, resourceInfo);
          //删除备份目录
          if (bak != string.Empty && Directory.Exists(bak))
          {
            // The backup folder is removed only after the files and the index row were saved. On
            // any earlier exception the catch below runs instead, and the ".bak" folder stays on
            // disk next to the new one.
            try
            {
              CommonFunction.DeleteDir(bak);
            }
            catch (Exception ex)
            {
              LogUtil.Log.Error(ex);
            }
          }
          // On success the callback gets the resource ID, 1, 100 and 2. The catch below makes the
          // same call with 0 in that last position.
          if (onProgress != null)
            onProgress(resourceInfo.ID, 1, 100, 2, userData);
          return resourceInfo.ResourceFile;
        }
        catch (Exception)
        {
          // The exception is not rethrown or logged here. Callers learn of the failure only from
          // the string.Empty result and the progress callback.
          if (onProgress != null)
            onProgress(resourceInfo.ID, 1, 100, 0, userData);
        }
        finally
        {
          MountedResourceItem.ResumeMount();
        }
        return string.Empty;
      }
    }
    public void SaveResourceIndexInfo(string id, ResourceIndex indexInfo)
    {
      lock (transactionObj)
      {
        try
        {
          // Keywords and the Resources row are written in one transaction. Any failure rolls back
          // both and then rethrows, so keywords never change without the row.
          dbConnection.BeginTransaction();

          //保存索引信息
          SaveResourceKeywords(indexInfo);
          // Keywords are saved first because SaveResourceKeywords may fill resourceInfo.Keywords
          // from the title or file name. The update or insert then stores that filled-in value.
          if (ResourceExists(id))
          {
            // Saving an existing package first deletes rows whose PackageCode equals the package
            // ID in this category. Rows with ResourceType 8 are kept.
            if (indexInfo.ResourceType == ResourceType.Package)
            {
              //删除本包下的所有子资源
              string sql = string.Format("Delete From Resources Where [PackageCode]='{0}' And [Category]='{1}' And [ResourceType] <> 8",
                  CharacterEscapes(indexInfo.ID), (int)this.category);
              dbConnection.ExecuteSql(sql);
            }
            UpdateResourceIndexInfo(id, indexInfo);
          }
          else
          {
            LogUtil.Log.Info("开始添加数据到本地数据库");
            AddResourceIndexInfo(indexInfo);
            LogUtil.Log.Info("完成添加数据到本地数据库");
          }
          dbConnection.CommitTransaction();
        }
        catch (Exception e)
        {
          dbConnection.RollbackTransaction();
          throw e;
        }
      }
    }
    /// <summary>
    /// 删除指定资源
    /// </summary>
    /// <param name="id"></param>
    public void DeleteResource(string id)
    {
      // An unknown ID is ignored without error, because GetResourceIndex returns null for it.
      var index = GetResourceIndex(id);
      if (index != null)
        DeleteResource(index);
    }
    /// <summary>
    /// 删除指定资源
    /// </summary>
    /// <param name="indexInfo"></param>
    public void DeleteResource(ResourceIndex indexInfo)
    {
      // The folder is removed before the rows. An exception in this phase propagates before the
      // database is touched, so the rows survive a failed folder delete.
      if (indexInfo == null)
        return;

      try
      {
        //删除目录
        string targetPath = GetResourcePath(indexInfo);
        // Checks that the stored file sits directly in the computed folder, comparing
        // case-insensitively after trimming trailing backslashes. A mismatch is only logged, and
        // the computed folder is still deleted.
        if (indexInfo.ResourceFile != "")
        {
          string resourceFileDirectory = Path.GetDirectoryName(indexInfo.ResourceFile);
          resourceFileDirectory = resourceFileDirectory.TrimEnd('\\');
          targetPath = targetPath.TrimEnd('\\');
          if (!targetPath.Equals(resourceFileDirectory, StringComparison.CurrentCultureIgnoreCase))
          {
            LogUtil.Log.Error("Invalid resource file path!");
          }
        }

        //必须先卸载资源文件
        MountedResourceItem.PauseMount(targetPath);

        // The whole folder is deleted with its contents while the mount is paused. ResumeMount
        // runs in the finally block even if the delete throws.
        if (Directory.Exists(targetPath))
          CommonFunction.DeleteDir(targetPath); //删除整个目录
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        MountedResourceItem.ResumeMount();
      }

      lock (transactionObj)
      {
        try
        {
          // Removes the keyword rows, then the package's child rows (except ResourceType 8), then
          // the resource row. A blank or whitespace ID skips both Resources deletes, but its
          // keyword rows are still removed.
          dbConnection.BeginTransaction();
          string sql = string.Format("Delete From ResourceKeywords Where ID='{0}' And [Category]='{1}'",
            CharacterEscapes(indexInfo.ID), (int)this.category);
          dbConnection.ExecuteSql(sql);

          //如果删除一个资源包，需要删除其下的所有资源
          if (indexInfo.ResourceType == ResourceType.Package && indexInfo.ID.Trim() != "")
          {
            //删除本包下的所有子资源
            sql = string.Format("Delete From Resources Where [PackageCode]='{0}' And [Category]='{1}' And [ResourceType] <> 8",
                CharacterEscapes(indexInfo.ID), (int)this.category);
            dbConnection.ExecuteSql(sql);
          }
          if (indexInfo.ID.Trim() != "")
          {
            //删除资源索引信息
            sql = string.Format("Delete From Resources Where [ID]='{0}' And [Category]='{1}'",
              CharacterEscapes(indexInfo.ID), (int)this.category);
            dbConnection.ExecuteSql(sql);
          }
          dbConnection.CommitTransaction();
          if (indexInfo.Book == null)
          {
            throw new ArgumentException("Book index information is null.");
          }
        }
        catch (Exception)
        {
          dbConnection.RollbackTransaction();
          throw;
        }
      }
    }
    /// <summary>
    /// 根据资源树名称获取资
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string GetResourceTree(string name)
    {
      string treeFile = GetResourceTreeFile(name);

      // A cached .tree file wins. Only when it is absent is the ResourceTree table read.
      if (File.Exists(treeFile))
      {
        byte[] jsonContent = File.ReadAllBytes(treeFile);
        return System.Text.Encoding.UTF8.GetString(jsonContent);
      }
      else
      {
        //1.从数据库中查找，将结果保存到文件
        string sql = string.Format("Select * From ResourceTree Where Name='{0}'",
            CharacterEscapes(name));
        // The Data column is written back to a .tree file through SaveResourceTree, so the next
        // call reads from disk. A missing row, or Data that is not a string, gives string.Empty.
        SQLiteDataReader dataReader = dbConnection.QuerySql(sql);
        if (dataReader.Read())
        {
          string Json = dataReader["Data"] as string;
          if (Json != null)
          {
            SaveResourceTree(name, Json);
            return Json;
          }
        }
      }
      return string.Empty;
    }
    /// <summary>
    /// 根据资源树文件获取资源
    /// </summary>
    /// <param name="name">文件名</param>
    /// <returns></returns>
    public string GetResourceTreeByTreeFile(string name)
    {
      // Unlike GetResourceTree, this reads only the .tree file and never falls back to the
      // database.
      string treeFile = GetResourceTreeFile(name);

      if (File.Exists(treeFile))
      {
        byte[] jsonContent = File.ReadAllBytes(treeFile);
        return System.Text.Encoding.UTF8.GetString(jsonContent);
      }
      return string.Empty;
    }
    /// <summary>
    /// 保存资源树
    /// </summary>
    /// <param name="name"></param>
    /// <param name="treeJson"></param>
    /// <returns></returns>
    public string SaveResourceTree(string name, string treeJson)
    {
      // GetResourceTreeFile runs outside the try, so a name that escapes the resourcetree folder
      // throws here instead of being logged.
      string treeFile = GetResourceTreeFile(name);

      Utils.LogUtil.Log.Info(string.Format("现在保存名称为:{0}的ResourceTree", name));

      try
      {

        // The old file is deleted and the folder created if needed, then the JSON is written as
        // UTF-8 bytes. Any I/O error is logged, and the name is returned either way, so callers
        // cannot tell a failure from success.
        if (File.Exists(treeFile))
        {
          Utils.LogUtil.Log.Info(string.Format("编码为:{0}的ResourceTree已经存在，将删除", name));
          File.Delete(treeFile);
        }
        if (!Directory.Exists(Path.GetDirectoryName(treeFile)))
        {
          Directory.CreateDirectory(Path.GetDirectoryName(treeFile));
        }
        File.WriteAllBytes(treeFile, System.Text.Encoding.UTF8.GetBytes(treeJson));

      }
      catch (Exception ex)
      {
        LogUtil.Log.Error(ex);
      }

      return name;
    }
    /// <summary>
    /// 删除资源树
    /// </summary>
    /// <param name="name"></param>
    public void DeleteResourceTree(string name)
    {
      // A missing file is a no-op. A failed delete is logged and not thrown.
      string treeFile = GetResourceTreeFile(name);

      if (File.Exists(treeFile))
      {
        try
        {
          File.Delete(treeFile);
        }
        catch (Exception ex)
        {
          LogUtil.Log.Error(ex);
        }
      }
    }
    /// <summary>
    /// 资源统计-每本书下的资源数统计
    /// </summary>
    /// <returns>书code,资源数</returns>
    public Dictionary<string, int> GetBooksResourceStatistics()
    {
      Dictionary<string, int> result = new Dictionary<string, int>();
      // Counts resources per book across every category except '128' and '2', which are compared
      // as text. Rows with an empty Book are left out. The proxy's own category plays no part
      // here.
      SQLiteDataReader dataReader = dbConnection.QuerySql("Select Book, Count(ID) As ResCount From Resources Where Book <> '' And Category not in ('128','2') Group By Book");
      while (dataReader.Read())
      {
        string key = dataReader["Book"].ToString();
        result[key] = Convert.ToInt32(dataReader["ResCount"].ToString());
      }
      return result;
    }

    /// <summary>
    /// 资源统计-每本书下的，资源数统计
    /// </summary>
    /// <returns>书name,Dic单元-CourseName,资源数</returns>
    public Dictionary<string, Dictionary<string, int>> GetBookDirectoryResourceStatistics(string bookCode)
    {
      Dictionary<string, Dictionary<string, int>> result = new Dictionary<string, Dictionary<string, int>>();
      Dictionary<string, int> args = new Dictionary<string, int>();
      string tmp = "";
      // Rows are sorted by Unit, so all rows of one unit arrive together and a new inner
      // dictionary starts only when the unit changes. For example, rows (U1,C1,3), (U1,C2,5),
      // (U2,C1,2) give {U1:{C1:3,C2:5}, U2:{C1:2}}.
      string sql = string.Format("Select Book, Unit, Course, Count(ID) As ResCount From Resources Where Book = '{0}' Group By Book, Unit, Course Order By Book, Unit, Course", CharacterEscapes(bookCode));
      SQLiteDataReader dataReader = dbConnection.QuerySql(sql);
      while (dataReader.Read())
      {
        string book = dataReader["Book"].ToString();
        string unit = dataReader["Unit"].ToString();
        string course = dataReader["Course"].ToString();
        if (tmp != unit)
        {
          args = new Dictionary<string, int>();
          result[unit] = args;
          tmp = unit;
        }
        args[course] = Convert.ToInt32(dataReader["ResCount"].ToString());
      }
      return result;
    }

    /// <summary>
    /// 更新资源索引信息
    /// </summary>
    /// <param name="id"></param>
    /// <param name="resourceInfo"></param>
    public void UpdateResourceIndexInfo(string id, ResourceIndex resourceInfo)
    {
      string parameters = string.Empty;
      try
      {
        // The string returned by InitParamtersList names the parameter set for the AddParamter and
        // ExecuteSql calls. The finally block clears it even when binding or execution throws.
        parameters = dbConnection.InitParamtersList();
        dbConnection.AddParamter(parameters, "@ID", resourceInfo.ID, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Code", resourceInfo.Code, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@PackageCode", resourceInfo.PackageCode, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Version", resourceInfo.Version, System.Data.DbType.AnsiStringFixedLength);
        // Both timestamps pass through GetFormatedDateTimeString. A value that DateTime.TryParse
        // rejects throws InvalidDataException before any SQL runs, which makes
        // SaveResourceIndexInfo roll back.
        dbConnection.AddParamter(parameters, "@CreateTime", LocalResourceProxy.GetFormatedDateTimeString(resourceInfo.CreateTime), System.Data.DbType.DateTime);
        dbConnection.AddParamter(parameters, "@LastModified", LocalResourceProxy.GetFormatedDateTimeString(resourceInfo.LastModified), System.Data.DbType.DateTime);
        dbConnection.AddParamter(parameters, "@ResourceType", ((int)resourceInfo.ResourceType).ToString(), System.Data.DbType.AnsiStringFixedLength);
        // Category comes from this proxy, not from resourceInfo. The row therefore stays in the
        // proxy's category, and the WHERE clause matches it by ID and that category.
        dbConnection.AddParamter(parameters, "@Category", ((int)this.category).ToString(), System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Usage", ((int)resourceInfo.Usage).ToString(), System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Title", resourceInfo.Title, System.Data.DbType.String);
        dbConnection.AddParamter(parameters, "@Keywords", resourceInfo.Keywords, System.Data.DbType.String);
        dbConnection.AddParamter(parameters, "@Author", resourceInfo.Author, System.Data.DbType.String);
        dbConnection.AddParamter(parameters, "@Grade", resourceInfo.Book.Grade, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Subject", resourceInfo.Book.Subject, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Volumn", resourceInfo.Book.Volumn, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Publisher", resourceInfo.Book.Publisher, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Book", resourceInfo.Book.Code, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Unit", resourceInfo.Unit, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Course", resourceInfo.Course, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Size", resourceInfo.Size, System.Data.DbType.Int32);
        dbConnection.AddParamter(parameters, "@Description", resourceInfo.Description, System.Data.DbType.String);
        dbConnection.AddParamter(parameters, "@ResourceFile", resourceInfo.ResourceFile, System.Data.DbType.String);
        // Without a checksum in ViewData an empty string is bound, so this method never passes
        // null to the Checksum column.
        if (resourceInfo.ViewData != null && resourceInfo.ViewData.ContainsKey("checksum"))
        {
          dbConnection.AddParamter(parameters, "@Checksum", resourceInfo.ViewData["checksum"], System.Data.DbType.String);
        }
        else
        {
          dbConnection.AddParamter(parameters, "@Checksum", "", System.Data.DbType.String);
        }
        dbConnection.ExecuteSql(@"Update Resources Set 
                [Code] = @Code,
                [PackageCode] = @PackageCode,
                [Version] = @Version,
                [CreateTime] = @CreateTime,
                [LastModified] = @LastModified,
                [ResourceType] = @ResourceType,
                [Category] = @Category,
                [Usage] = @Usage,
                [Title] = @Title,
                [Keywords] = @Keywords,
                [Author] = @Author,
                [Grade] = @Grade,
                [Subject] = @Subject,
                [Volumn] = @Volumn,
                [Publisher] = @Publisher,
                [Book] = @Book,
                [Unit] = @Unit,
                [Course] = @Course,
                [Size] = @Size,
                [Description] = @Description,
                [ResourceFile] = @ResourceFile,
                [Checksum] = @Checksum

              Where [ID] = @ID And [Category] = @Category", parameters);
      }
      finally
      {
        dbConnection.ParamtersClear(parameters);
      }
    }
    /// <summary>
    /// 保存资源索引信息（添加）
    /// </summary>
    /// <param name="resourceInfo"></param>
    public void AddResourceIndexInfo(ResourceIndex resourceInfo)
    {
      string parameters = string.Empty;
      try
      {
        // Binds the same 23 values as UpdateResourceIndexInfo and inserts a new row.
        // SaveResourceIndexInfo calls this only after ResourceExists returned false.
        parameters = dbConnection.InitParamtersList();
        dbConnection.AddParamter(parameters, "@ID", resourceInfo.ID, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Code", resourceInfo.Code, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@PackageCode", resourceInfo.PackageCode, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Version", resourceInfo.Version, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@CreateTime", LocalResourceProxy.GetFormatedDateTimeString(resourceInfo.CreateTime), System.Data.DbType.DateTime);
        dbConnection.AddParamter(parameters, "@LastModified", LocalResourceProxy.GetFormatedDateTimeString(resourceInfo.LastModified), System.Data.DbType.DateTime);
        dbConnection.AddParamter(parameters, "@ResourceType", ((int)resourceInfo.ResourceType).ToString(), System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Category", ((int)this.category).ToString(), System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Usage", ((int)resourceInfo.Usage).ToString(), System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Title", resourceInfo.Title, System.Data.DbType.String);
        dbConnection.AddParamter(parameters, "@Keywords", resourceInfo.Keywords, System.Data.DbType.String);
        dbConnection.AddParamter(parameters, "@Author", resourceInfo.Author, System.Data.DbType.String);
        dbConnection.AddParamter(parameters, "@Grade", resourceInfo.Book.Grade, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Subject", resourceInfo.Book.Subject, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Volumn", resourceInfo.Book.Volumn, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Publisher", resourceInfo.Book.Publisher, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Book", resourceInfo.Book.Code, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Unit", resourceInfo.Unit, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Course", resourceInfo.Course, System.Data.DbType.AnsiStringFixedLength);
        dbConnection.AddParamter(parameters, "@Size", resourceInfo.Size, System.Data.DbType.Int32);
        dbConnection.AddParamter(parameters, "@Description", resourceInfo.Description, System.Data.DbType.String);
        dbConnection.AddParamter(parameters, "@ResourceFile", resourceInfo.ResourceFile, System.Data.DbType.String);
        if (resourceInfo.ViewData != null && resourceInfo.ViewData.ContainsKey("checksum"))
        {
          dbConnection.AddParamter(parameters, "@Checksum", resourceInfo.ViewData["checksum"], System.Data.DbType.String);
        }
        else
        {
          dbConnection.AddParamter(parameters, "@Checksum", "", System.Data.DbType.String);
        }
        dbConnection.ExecuteSql(@"Insert Into Resources (
                [ID],
                [Code],
                [PackageCode],
                [Version],
                [CreateTime],
                [LastModified],
                [ResourceType],
                [Category],
                [Usage],
                [Title],
                [Keywords],
                [Author],
                [Grade],
                [Subject],
                [Volumn],
                [Publisher],
                [Book],
                [Unit],
                [Course],
                [Size],
                [Description],
                [ResourceFile],
                [Checksum]) 
              Values (
                @ID,
                @Code,
                @PackageCode,
                @Version,
                @CreateTime,
                @LastModified,
                @ResourceType,
                @Category,
                @Usage,
                @Title,
                @Keywords,
                @Author,
                @Grade,
                @Subject,
                @Volumn,
                @Publisher,
                @Book,
                @Unit,
                @Course,
                @Size,
                @Description,
                @ResourceFile,
                @Checksum)", parameters);
      }
      finally
      {
        dbConnection.ParamtersClear(parameters);
      }
    }
    /// <summary>
    /// 保存资源关键字
    /// </summary>
    /// <param name="resourceInfo"></param>
    public void SaveResourceKeywords(ResourceIndex resourceInfo)
    {
      // Fallback chain: Keywords, then Title, then the file name of ResourceFile, then "". For
      // example, empty Keywords with Title "Lesson 1" becomes "Lesson 1". The change is made on
      // resourceInfo itself.
      if (string.IsNullOrEmpty(resourceInfo.Keywords))
      {
        resourceInfo.Keywords = resourceInfo.Title;
      }
      if (string.IsNullOrEmpty(resourceInfo.Keywords) && !string.IsNullOrEmpty(resourceInfo.ResourceFile))
      {
        resourceInfo.Keywords = Path.GetFileName(resourceInfo.ResourceFile);
      }
      if (resourceInfo.Keywords == null)
      {
        resourceInfo.Keywords = "";
      }
      // The old keyword rows for this ID and category are removed first, so each save replaces the
      // whole set. Called from SaveResourceIndexInfo, this runs inside that transaction.
      string sql = string.Format("Delete From ResourceKeywords Where ID='{0}' And [Category]='{1}'",
          CharacterEscapes(resourceInfo.ID), (int)this.category);
      dbConnection.ExecuteSql(sql);
      // Splits on both the ASCII comma and the full-width comma, keeping spaces and empty pieces.
      // So "math,algebra，geometry" gives three rows, "a,,b" gives three rows including an empty
      // one, and "" gives one empty row.
      string[] keywords = resourceInfo.Keywords.Split(new char[] { ',', '，' });
      string parameters = string.Empty;
      try
      {
        foreach (string keyword in keywords)
        {
          parameters = dbConnection.InitParamtersList();
          dbConnection.AddParamter(parameters, "@ID", resourceInfo.ID, System.Data.DbType.AnsiStringFixedLength);
          dbConnection.AddParamter(parameters, "@Keyword", keyword, System.Data.DbType.String);
          dbConnection.AddParamter(parameters, "@Category", ((int)this.category).ToString(), System.Data.DbType.AnsiStringFixedLength);

          dbConnection.ExecuteSql(@"Insert Into ResourceKeywords (
                [ID],
                [Keyword],
                [Category]) 
              Values (
                @ID,
                @Keyword,
                @Category)", parameters);
          // Each keyword gets a fresh parameter list that is cleared after its insert. The finally
          // block clears the last one again if an insert throws.
          dbConnection.ParamtersClear(parameters);
        }
      }
      finally
      {
        dbConnection.ParamtersClear(parameters);
      }
    }

    /// <summary>
    /// 进行转义
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private string CharacterEscapes(string str)
    {
      // Doubles single quotes for use inside SQL string literals, so "O'Neil" becomes "O''Neil".
      // Null or empty input is returned unchanged.
      if (!string.IsNullOrEmpty(str))
      {
        str = str.Replace("'", "''");
      }
      return str;
    }

    /// <summary>
    /// 检查存储更名重复的资源
    /// </summary>
    /// <param name="resourceInfo"></param>
    private void CheckRenameResource(ResourceIndex resourceInfo)
    {
      //判断是不是资源包，如果是的话，就没有必要检查了
      if (resourceInfo.ResourceType == ResourceType.Package)
        return;

      //对资源名称做出修改
      var title = System.IO.Path.GetFileNameWithoutExtension(resourceInfo.Title);
      // Packages are skipped. For other resources, existing resources are looked up by the title
      // without its extension, with MatchKeyword off; quotes in that title are doubled first.
      var param = new ResourceQueryParams();
      param.Title = CharacterEscapes(title);
      param.MatchKeyword = false;
      var total = 0;
      // With the default page of -1 the whole matching list comes back, and total is not counted.
      var resList = QueryResourceList(param, ref total);
      if (resList.Count > 0)
      {
        int i = 1;
        string newTitle = resourceInfo.Title;
        string ext = System.IO.Path.GetExtension(resourceInfo.Title);
        bool diff;
        // Each pass looks for an existing title equal to the candidate, ignoring case, and on a
        // match tries the next number. For example, with "pic.jpg" and "pic_1.jpg" already
        // present, "pic.jpg" becomes "pic_1.jpg" and then "pic_2.jpg", which is kept.
        do
        {
          diff = false;
          for (int j = 0; j < resList.Count; j++)
          {
            if (resList[j].Title.Equals(newTitle, StringComparison.CurrentCultureIgnoreCase))
            {
              newTitle = string.Format("{0}_{1}{2}", title, i, ext);
              i++;
              diff = true;
              break;
            }
          }
        } while (diff);
        resourceInfo.Title = newTitle;
      }
    }
    /// <summary>
    /// 获取资源路径
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private string GetResourcePath(ResourceIndex index)
    {
      // Layout is <resLocation>\<Book.Code or 00>\<unit part>\<PackageCode or ID>\<Code>\. The
      // Code folder is left out for packages. An index without a Book throws ArgumentException.
      if (index.Book == null)
      {
        throw new ArgumentException("Book index information is null.");
      }

      BookIndex bookIndex = index.Book;
      if (bookIndex == null)
        bookIndex = new BookIndex();

      // Unit part: unit and course give "U1\C1\", unit alone gives "U1\", course alone gives
      // "00\C1\", and neither gives "00\00\". For example, book B1, unit U1, package P1 and code
      // R1 give "D:\Res\B1\U1\P1\R1\".
      StringBuilder subDir = new StringBuilder();
      
      //书本代码路径
      string booksCodeDir;
      if (!string.IsNullOrEmpty(bookIndex.Code))
      {
        booksCodeDir = Path.Combine(resLocation, index.Book.Code);
      }
      else
      {
        booksCodeDir = Path.Combine(resLocation, "00");
      }

      //单元，课程等
      if (!string.IsNullOrEmpty(index.Unit))
      {
        subDir.Append(index.Unit).Append("\\");
      }
      else
      {
        subDir.Append("00").Append("\\");
      }
      if (!string.IsNullOrEmpty(index.Course))
      {
        subDir.Append(index.Course).Append("\\");
      }
      else if (string.IsNullOrEmpty(index.Unit))
      {
        subDir.Append("00").Append("\\");
      }

      //资源包的id，如果没有的话，需要构造一个
      if (!string.IsNullOrEmpty(index.PackageCode))
      {
        subDir.Append(index.PackageCode).Append("\\");
      }
      else
      {
        // With no PackageCode, MakeResourceID is called on the index itself and its ID becomes the
        // package folder. Computing a path can therefore change the index.
        index.MakeResourceID(false);
        subDir.Append(index.ID).Append("\\");
      }
      ///资源code，如果非卡片，就需要
      if (index.ResourceType != ResourceType.Package && !string.IsNullOrEmpty(index.Code))
      {
        subDir.Append(index.Code).Append("\\");
      }

      // The finished path must resolve inside resLocation, or ArgumentException is thrown. Codes
      // such as ".." cannot move the folder outside the store.
      return EnsureUnderBase(resLocation, Path.Combine(booksCodeDir, subDir.ToString()));
    }
    /// <summary>
    /// 确认路径位于基础目录之内
    /// </summary>
    /// <param name="basePath">基础目录</param>
    /// <param name="path">待检查路径</param>
    /// <returns>原路径</returns>
    private static string EnsureUnderBase(string basePath, string path)
    {
      // The base is made absolute and given exactly one trailing separator, so "D:\Res2\x" is
      // rejected for base "D:\Res". A path equal to the base without a trailing separator is also
      // rejected. An empty base means the current directory.
      string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
          .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string full = Path.GetFullPath(path);
      if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
      {
        throw new ArgumentException("Resource path is outside the resource location.");
      }
      // The original path is returned, not its full form, so callers keep relative paths as they
      // passed them.
      return path;
    }
    /// <summary>
    /// 检查数据表是否存在
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    private bool IsTableExists(string tableName)
    {
      SQLiteDataReader reader = null;
      try
      {
        // Counts sqlite_master entries of type table with that name. Any error is logged and gives
        // false, as does a missing result row.
        reader = dbConnection.QuerySql(String.Format("Select Count(*) 'IsExists' From sqlite_master Where type='table' And [Name] = '{0}'", CharacterEscapes(tableName)));
        if (reader == null)
          return false;
        string IsExists;
        if (reader.Read())
        {
          IsExists = reader["IsExists"].ToString();
          return (string.IsNullOrEmpty(IsExists) || IsExists == "0" ? 0 : 1) != 0;
        }
      }
      catch (Exception ex)
      {
        LogUtil.Log.Error(String.Format("IsTableExists Error ex.StackTrace:{0}" + "\r\n TableName:{1}", ex.StackTrace, tableName), ex);
      }
      finally
      {
        if (reader != null)
          reader.Close();
      }
      return false;
    }
    /// <summary>
    /// 根据SQLiteDataReader来构造一个ResourceIndex
    /// </summary>
    /// <param name="dataReader"></param>
    /// <returns></returns>
    private ResourceIndex DatReaderToIndex(SQLiteDataReader dataReader)
    {
      // Maps one Resources row onto a new ResourceIndex. Category is taken from this proxy, not
      // from the row, and Checksum goes into ViewData.
      ResourceIndex index = new ResourceIndex();

      index.ViewData = new Hashtable();
      index.ID = dataReader["ID"].ToString();
      index.Code = dataReader["Code"].ToString();
      index.PackageCode = dataReader["PackageCode"].ToString();
      index.Version = dataReader["Version"].ToString();
      index.CreateTime = dataReader["CreateTime"].ToString();
      index.LastModified = dataReader["LastModified"].ToString();
      index.ResourceType = (ResourceType)Convert.ToInt32(dataReader["ResourceType"]);

      index.Category = this.category;
      index.Usage = (ResourceUsage)(Convert.ToInt32(dataReader["Usage"]));

      index.Title = dataReader["Title"].ToString();
      index.Keywords = dataReader["Keywords"].ToString();
      index.Author = dataReader["Author"].ToString();
      index.Book.Grade = dataReader["Grade"].ToString();
      index.Book.Subject = dataReader["Subject"].ToString();
      index.Book.Volumn = dataReader["Volumn"].ToString();
      index.Book.Publisher = dataReader["Publisher"].ToString();
      index.Book.Code = dataReader["Book"].ToString();
      index.Unit = dataReader["Unit"].ToString();
      index.Course = dataReader["Course"].ToString();
      // An empty Size column gives 0 instead of letting Convert throw on the empty string.
      index.Size = string.IsNullOrEmpty(dataReader["Size"].ToString()) ? 0 : Convert.ToInt32(dataReader["Size"]);
      index.Description = dataReader["Description"].ToString();
      index.ResourceFile = dataReader["ResourceFile"].ToString();
      index.ViewData["checksum"] = dataReader["Checksum"].ToString();
      // SetResourcePathInfo replaces only those stored file paths that do not exist on disk, using
      // the folder GetResourcePath computes for this row.
      SetResourcePathInfo(this.category, index, GetResourcePath(index));
      index.AutoFixInfor(this.category);
      return index;
    }
    /// <summary>
    /// 资源树是否存在
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private bool ResourceTreeExists(string name)
    {
      try
      {
        // Uses LocalResourceDb.ReplaceQuotes for the name. Any query error is reported as false.
        string sql = string.Format("Select * From ResourceTree Where Name='{0}'",
            LocalResourceDb.ReplaceQuotes(name));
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
      // For example, name "math" with resLocation "D:\Res" gives "D:\Res\resourcetree\math.tree".
      // A name containing "..\" that leaves the resourcetree folder throws ArgumentException.
      return EnsureUnderBase(Path.Combine(resLocation ?? string.Empty, "resourcetree"),
          Path.Combine(resLocation, "resourcetree", name + ".tree"));
    }

    /// <summary>
    /// 获得本地图书信息
    /// </summary>
    public BookLibraryInfo GetLocalBookLibraryInfo()
    {
      BookLibraryInfo bookLibraryInfo = null;
      try
      {
        // Reads the tree file named "bbt20_bookstructure" and deserializes it from JSON. A missing
        // file, bad JSON or a path error is logged and gives null.
        string resourceTreeFile = this.GetResourceTreeFile("bbt20_bookstructure");
        string treeJson = File.ReadAllText(resourceTreeFile);
        bookLibraryInfo = SerializeUtil.DeserializeFromJSON<BookLibraryInfo>(treeJson);
      }
      catch (Exception ex)
      {
        LogUtil.Log.Error("GetLocalBookLibraryInfo Error.", ex);
      }
      return bookLibraryInfo;
    }
    /// <summary>
    /// 修复旧的数据库
    /// </summary>
    /// <param name="iDBAccess">数据库操作访问类</param>
    private void FixOldDatabase(IDBAccess iDBAccess)
    {
      //新增 资源文件路径
      var resFile = false;
      // 新增 资源校验码
      var checksum = false;
      SQLiteDataReader dataReader = iDBAccess.QuerySql("PRAGMA table_info('Resources')");
      while (dataReader.Read())
      {
        var cn = dataReader["name"].ToString().ToLower();
        if (cn == "resourcefile")
        {
          resFile = true;
        }
        if (cn == "checksum")
        {
          checksum = true;
        }
      }
      if (!resFile)
      {
        iDBAccess.ExecuteSql("ALTER TABLE Resources ADD ResourceFile NCHAR(256)");
      }
      if (!checksum)
      {
        iDBAccess.ExecuteSql("ALTER TABLE Resources ADD Checksum NCHAR(64)");
      }
    }

    #region 旧方法
    /// <summary>
    /// 获取指定标识的资源包索引信息。
    /// </summary>
    /// <param name="resourceIndex">资源标引</param>
    /// <param name="extractAllCards">所有卡片都解压缩，否则只解压索引XML</param>
    /// <returns>资源包索引信息</returns>
    public ResourcePackage GetResourcePackage(ResourceIndex resourceIndex, bool extractAllCards = false)
    {
      // With extractAllCards true, GetResourceByIndex skips any unpacked folder and goes straight
      // to mounting the .card file.
      return GetResourceByIndex(typeof(ResourcePackage), resourceIndex, extractAllCards) as ResourcePackage;
    }
    /// <summary>
    /// 获取指定标识的资源对象信息。
    /// </summary>
    /// <param name="resourceIndex">资源标引</param>
    /// <param name="extractAllFiles">所有卡片都解压缩，否则只解压索引XML</param>
    /// <returns>资源对象信息</returns>
    public ResourceObject GetResourceObject(ResourceIndex resourceIndex, bool extractAllFiles = true)
    {
      // The default here is true, so objects are mounted from their .scard file unless the caller
      // asks for the unpacked folder.
      return GetResourceByIndex(typeof(ResourceObject), resourceIndex, extractAllFiles) as ResourceObject;
    }
    /// <summary>
    /// 直接读取资源包文件，不需要任何受控接口
    /// </summary>
    /// <param name="isoFile">资源包文件</param>
    /// <param name="extractAllFiles">解压全部文件</param>
    /// <returns>资源包信息</returns>
    public static ResourcePackage GetResourcePackage(string isoFile, bool extractAllFiles = false)
    {
      string foldName = null;
      if (string.IsNullOrEmpty(foldName))
      {
        // The file is always mounted through ResourcePacker, and the package is read from the
        // folder that mounting returns.
        foldName = ResourcePacker.MountResourcePackageFile(isoFile);
      }
      return GetResourceFromPath(typeof(ResourcePackage), foldName) as ResourcePackage;
    }
    /// <summary>
    /// 获取已挂载的资源包
    /// </summary>
    /// <param name="resourcePath">资源位置</param>
    /// <returns>资源对象</returns>
    public static ResourcePackage GetMountedResourcePackage(string resourcePath)
    {
      return GetResourceFromPath(typeof(ResourcePackage), resourcePath) as ResourcePackage;
    }
    /// <summary>
    /// 直接读取资源文件，不需要任何受控接口
    /// </summary>
    /// <param name="isoFile">资源包文件</param>
    /// <param name="extractAllFiles">解压全部文件</param>
    /// <returns>资源包信息</returns>
    public static ResourceObject GetResourceObject(string isoFile, bool extractAllFiles = true)
    {
      //1.3.0.0版本兼容，数据封包时已解压，并且没有PPTS等文件。
      string foldName = null;
      // When not extracting, an index.xml next to the file means the folder is already unpacked
      // and is read directly without mounting.
      if (false == extractAllFiles)
      {
        string folder = Path.GetDirectoryName(isoFile);
        string indexFile = Path.Combine(folder, "index.xml");
        if (File.Exists(indexFile))
        { 
            foldName = folder;
        }
      }
      if (string.IsNullOrEmpty(foldName))
      {
        foldName = ResourcePacker.MountResourcePackageFile(isoFile);
      }
      return GetResourceFromPath(typeof(ResourceObject), foldName) as ResourceObject;
    }

    /// <summary>
    /// 获取已挂载的资源包
    /// </summary>
    /// <param name="resourcePath">资源位置</param>
    /// <returns>资源对象</returns>
    public static ResourcePackage GetResourcePackageFromPath(string resourcePath)
    {
      return GetResourceFromPath(typeof(ResourcePackage), resourcePath) as ResourcePackage;
    }
    /// <summary>
    /// 获取已挂载的资源包
    /// </summary>
    /// <param name="resourcePath">资源位置</param>
    /// <returns>资源对象</returns>
    public static ResourceObject GetResourceObjectFromPath(string resourcePath)
    {
      return GetResourceFromPath(typeof(ResourceObject), resourcePath) as ResourceObject;
    }
    /// <summary>
    /// 获得格式化之后的日期时间字符串（确保格式<yyyy-MM-dd HH:mm:ss>）
    /// </summary>
    /// <param name="dateTimeStr">日期时间字符串</param>
    /// <returns>格式化之后的日期时间</returns>
    private static string GetFormatedDateTimeString(string dateTimeStr)
    {
      DateTime dt;
      // Any text that DateTime.TryParse accepts under the current culture is rewritten as
      // yyyy-MM-dd HH:mm:ss. Null or unparsable text throws InvalidDataException.
      if (DateTime.TryParse(dateTimeStr, out dt))
      {
        return dt.ToString("yyyy-MM-dd HH:mm:ss");
      }
      else
      {
        throw new InvalidDataException("GetFormatedDateTimeString, 时间格式非法：" + dateTimeStr);
      }
    }

    /// <summary>
    /// 获取已挂载的资源
    /// </summary>
    /// <param name="resourcePath">资源位置</param>
    /// <returns>资源对象</returns>
    private static ResourceBase GetResourceFromPath(Type type, string resourcePath, string indexCode = "")
    {
      // A null or empty path gives null.
      if (String.IsNullOrEmpty(resourcePath))
        return null;

      if (indexCode == "")
      {
        indexCode = new DirectoryInfo(resourcePath).Name;
      }

      string xmlxFile = Path.Combine(resourcePath, @"index.xmlx");
      string xmlFile = Path.Combine(resourcePath, @"index.xml");
      // Descriptor lookup order is index.xmlx, then index.xml, then a scan of the folder's *.xml
      // files. A folder with no XML files gives null.
      if (!File.Exists(xmlxFile) && !File.Exists(xmlFile))
      {
        //这里先按code查，如果没有找到，按照"index.xml"查·一次，再没有就返回null
        try
        {
          // The scan takes the first file whose name, without extension, parses as an integer or a
          // GUID, in the order Directory.GetFiles returns them. Otherwise it takes the first file.
          // For example, "a.xml" and "123.xml" resolve to "123.xml".
          string[] files = Directory.GetFiles(resourcePath, "*.xml");
          if (files.Length > 0)
          {
            bool find = false;
            foreach (string fileName in files)
            {
              string id_without_ext = Path.GetFileNameWithoutExtension(fileName);
              int id;
              if (Int32.TryParse(id_without_ext, out id))
              {
                xmlxFile = fileName;
                find = true;
                break;
              }
              Guid guid;
              if (Guid.TryParse(id_without_ext, out guid))
              {
                xmlxFile = fileName;
                find = true;
                break;
              }
            }

            if (!find)
            {
              xmlxFile = files[0];
            }
          }
          else
          {
            return null;
          }
        }
        catch (Exception ex)
        {
          LogUtil.Log.Error(ex);
          return null;
        }
      }

      object child = null;
      try
      {
        // xmlxFile may now hold the file picked by the scan. Because that file exists, it is the
        // one parsed.
        if (File.Exists(xmlxFile))
        {
          child = ManualDeserializeFromXML(xmlxFile, type);
        }
        else
        {
          child = ManualDeserializeFromXML(xmlFile, type);
      }
      }
      catch (Exception ex)
      {
        LogUtil.Log.Error(ex);
        return null;
      }

      //根据资源类型补全路径信息，兼容旧版本资源包
      ResourceIndex parentInfo = null;
      // Parse errors are logged and give null. Otherwise the paths below are filled in from the
      // folder layout.
      if (type == typeof(ResourceObject))
      {
        ResourceObject resourceObj = child as ResourceObject;
        resourceObj.LocalFilePath = resourcePath;
        // Xaml points to <Code>.xamlx if that file exists, otherwise to <Code>.xaml without
        // checking that it exists.
        string flashXmlxFile = Path.Combine(resourcePath, resourceObj.IndexInfo.Code + ".xamlx");
        string flashXmlFile = Path.Combine(resourcePath, resourceObj.IndexInfo.Code + ".xaml");
        if (File.Exists(flashXmlxFile))
        {
          resourceObj.Xaml = flashXmlxFile;
        }
        else
        {
          resourceObj.Xaml = flashXmlFile;
        }
        // Objects are always marked Card and packages CardPackage, whatever the XML says.
        resourceObj.IndexInfo.Usage = ResourceUsage.Card;
        parentInfo = resourceObj.IndexInfo;
      }
      else if (type == typeof(ResourcePackage))
      {
        ResourcePackage package = child as ResourcePackage;
        package.LocalFilePath = resourcePath;
        package.IndexInfo.Usage = ResourceUsage.CardPackage;
        parentInfo = package.IndexInfo;
        // The loop walks backwards so that RemoveAt does not shift entries that are still to be
        // visited.
        for (int i = package.Resources.Count - 1; i > -1; i--)
        {
          ResourceObject resourceObj = package.Resources[i];
          string targetPath = Path.Combine(resourcePath, resourceObj.IndexInfo.Code);

          string tempXmlxFile = Path.Combine(targetPath, @"index.xmlx");
          string tempXmlFile = Path.Combine(targetPath, @"index.xml");

          // Each child lives in a subfolder named by its Code. A child without that folder is
          // dropped from the package.
          if (!Directory.Exists(targetPath))
          {
            package.Resources.RemoveAt(i); //图片等文件不在挂接目录，则不加入资源包
            continue;
          }

          // A child's descriptor is index.xmlx or index.xml, and failing those <Code>.xmlx or
          // <Code>.xml. The list entry is replaced with the object read from that file.
          if (!File.Exists(tempXmlxFile) && !File.Exists(tempXmlFile))
          {
            tempXmlxFile = Path.Combine(targetPath, resourceObj.IndexInfo.Code + ".xmlx");
            tempXmlFile = Path.Combine(targetPath, resourceObj.IndexInfo.Code + ".xml");
          }
          if (File.Exists(tempXmlxFile))
          {
            resourceObj = ManualDeserializeFromXML(tempXmlxFile, typeof(ResourceObject)) as ResourceObject;
            package.Resources[i] = resourceObj;
          }
          else
          {
            resourceObj = ManualDeserializeFromXML(tempXmlFile, typeof(ResourceObject)) as ResourceObject;
            package.Resources[i] = resourceObj;
          }
          resourceObj.LocalFilePath = Path.Combine(resourcePath, resourceObj.IndexInfo.Code);
          string tempXamlxFile = Path.Combine(resourceObj.LocalFilePath, resourceObj.IndexInfo.Code + ".xamlx");
          string tempXamlFile = Path.Combine(resourceObj.LocalFilePath, resourceObj.IndexInfo.Code + ".xaml");

          if (File.Exists(tempXamlxFile))
          {
            resourceObj.Xaml = tempXamlxFile;
          }
          else
          {
            resourceObj.Xaml = tempXamlFile;
          }
          resourceObj.IndexInfo.Usage = ResourceUsage.Card;

          // Category 0 is passed for children and for the parent below, and AutoFixInfor also gets
          // 0. GetResourceByIndex later repeats AutoFixInfor with the proxy's real category.
          SetResourcePathInfo(0, resourceObj.IndexInfo, resourceObj.LocalFilePath);
          resourceObj.IndexInfo.AutoFixInfor(0);
        }
      }
      if (parentInfo != null)
      {
        SetResourcePathInfo(0, parentInfo, resourcePath);
        parentInfo.AutoFixInfor(0);
      }
      return child as ResourceBase;
    }

    private static void SetResourcePathInfo(ResourceCategory category, ResourceIndex indexInfo, string targetPath)
    {
      if (!string.IsNullOrEmpty(targetPath))
      {
        // Each path is replaced only when its file is missing. For Code R1 and folder "X\R1\", the
        // thumbnail becomes "X\R1\R1_Thumbnail.jpg" and the descriptor "X\R1\index.xml". The
        // resource file keeps its old extension.
        if (!File.Exists(indexInfo.ResourceFile))
        {
          indexInfo.MakeResourceFile(targetPath, Path.GetExtension(indexInfo.ResourceFile));
        }
        if (!File.Exists(indexInfo.Thumbnail))
        {
          indexInfo.Thumbnail = Path.Combine(targetPath, indexInfo.Code + "_Thumbnail.jpg");
        }
        if (!File.Exists(indexInfo.ResourceDescriptor))
        {
          indexInfo.ResourceDescriptor = Path.Combine(targetPath, "index.xml");
        }
      }
    }

    /// <summary>
    /// 获取指定标识的资源对象信息。
    /// </summary>
    /// <param name="type">资源类型</param>
    /// <param name="indexInfo">资源标引</param>
    /// <param name="extractAllCards">所有卡片都解压缩，否则只解压索引XML</param>
    /// <returns>资源对象信息</returns>
    private ResourceBase GetResourceByIndex(Type type, ResourceIndex indexInfo, bool extractAllCards)
    {
      ResourceBase result = null;

      // The unpacked folder is tried first unless extractAllCards is set. If it is missing or
      // cannot be parsed, the packed file is mounted.
      string targetPath = GetResourcePath(indexInfo);
      if (!extractAllCards && Directory.Exists(targetPath))
      {
        result = GetResourceFromPath(type, GetResourcePath(indexInfo), indexInfo.Code);
      }
      if (result == null)
      {
        //挂载资源之前，先解压到对应目录（这里和存储时候的目录一样，需要规划）
        string ext = indexInfo.ResourceType == ResourceType.Package ? ".card" : ".scard";
        
        //兼容老的资源包，根据资源包标识去找资源包解压后的文件，因为是旧包，所有资源都已解压
        string packageCardFile = Path.Combine(GetResourcePath(indexInfo), indexInfo.Code + ext);
        // The packed file is <Code>.card for packages and <Code>.scard otherwise, found in the
        // computed resource folder. The mounted folder is then parsed like an unpacked one.
        targetPath = ResourcePacker.MountResourcePackageFile(packageCardFile);
        result = GetResourceFromPath(type, targetPath, indexInfo.Code);
      }

      if (result == null)
        return null;

      //对资源索引信息进行更新
      if (result is ResourcePackage)
      {
        // The database index is merged into the parsed one. The package's own index is merged with
        // true and each child with false; children and objects then run AutoFixInfor with this
        // proxy's category.
        result.IndexInfo.UpdateIndexInfo(indexInfo, true);

        //这里需要补全资源节点索引信息
        foreach (var res in (result as ResourcePackage).Resources)
        {
          res.IndexInfo.UpdateIndexInfo(indexInfo, false);
          res.IndexInfo.AutoFixInfor(this.category);
        }
      }
      else
      {
        result.IndexInfo.UpdateIndexInfo(indexInfo, false);
        result.IndexInfo.AutoFixInfor(this.category);
      }
      return result;
    }
    /// <summary>
    ///  手动反序列化资源包xml
    /// </summary>
    /// <param name="filePath">文件全路径</param>
    /// <returns>返回实体类</returns>
    private static ResourcePackage ManualDeserializeResourcePackageFromXML(string filePath)
    {
      ResourcePackage result = new ResourcePackage();
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(filePath);
        // The root must be a ResourcePackage element. A missing root or Resources node ends in an
        // exception, whose message is logged, and the result is null.
        XmlNode root = xmlDoc.SelectSingleNode("ResourcePackage");
        //资源包索引

        GetEnumFromString<ResourceUsage>(GetXMLValue<string>(root, "IndexInfo/Usage", "0"));
        GetEnumFromString<ResourceType>(GetXMLValue<string>(root, "IndexInfo/ResourceType", "0"));
        GetEnumFromString<ResourceCategory>(GetXMLValue<string>(root, "IndexInfo/Category", "0"));
        result.IndexInfo = GetResourceIndexFromXML(root);

        // Every child of Resources is parsed as a ResourceObject, in document order.
        XmlNode parent = root.SelectSingleNode("Resources");
        XmlNodeList list = parent.ChildNodes;
        foreach (XmlNode n in list)
        {
          ResourceObject resObj = new ResourceObject();
          resObj = GetResourceObjectFromXML(n);
          result.Resources.Add(resObj);
        }
        return result;
      }
      catch (Exception ex)
      {
        Utils.LogUtil.Log.Error(ex.Message);
        return null;
      }
    }
    /// <summary>
    /// 手动反序列化资源对象xml
    /// </summary>
    /// <param name="filePath">文件全路径</param>
    /// <returns>返回实体类</returns>
    private static ResourceObject ManualDeserializeResourceObjectFromXML(string filePath)
    {
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(filePath);
        // The root must be a ResourceObject element. Any load or parse error is logged and gives
        // null.
        XmlNode root = xmlDoc.SelectSingleNode("ResourceObject");
        return GetResourceObjectFromXML(root);
      }
      catch (Exception ex)
      {
        Utils.LogUtil.Log.Error(ex.Message);
        return null;
      }
    }
    /// <summary>
    /// 获取资源索引类信息
    /// </summary>
    /// <param name="root">所属资源的节点</param>
    /// <returns></returns>
    private static ResourceIndex GetResourceIndexFromXML(XmlNode root)
    {
      // Every field is read from IndexInfo/<Name>, and a missing node leaves the given default.
      // The Book = { ... } form sets properties on the Book the new index already holds; it does
      // not assign a new object.
      ResourceIndex indexInfo = new ResourceIndex()
      {
        BookCode = GetXMLValue(root, "IndexInfo/BookCode", ""),
        BelongToDirectory = GetXMLValue(root, "IndexInfo/BelongToDirectory", ""),
        Unit = GetXMLValue(root, "IndexInfo/Unit", ""),
        Course = GetXMLValue(root, "IndexInfo/Course", ""),
        ID = GetXMLValue(root, "IndexInfo/ID", ""),
        Code = GetXMLValue(root, "IndexInfo/Code", ""),
        PackageCode = GetXMLValue(root, "IndexInfo/PackageCode", ""),
        Version = GetXMLValue(root, "IndexInfo/Version", ""),
        Usage = GetEnumFromString<ResourceUsage>(GetXMLValue(root, "IndexInfo/Usage", "0")),
        CreateTime = GetXMLValue(root, "IndexInfo/CreateTime", ""),
        UploadTime = GetXMLValue(root, "IndexInfo/UploadTime", ""),
        LastModified = GetXMLValue(root, "IndexInfo/LastModified", ""),
        Title = GetXMLValue(root, "IndexInfo/Title", ""),
        Keywords = GetXMLValue(root, "IndexInfo/Keywords", ""),
        Author = GetXMLValue(root, "IndexInfo/Author", ""),
        ResourceType = GetEnumFromString<ResourceType>(GetXMLValue(root, "IndexInfo/ResourceType", "0")),
        Category = GetEnumFromString<ResourceCategory>(GetXMLValue(root, "IndexInfo/Category", "0")),
        Description = GetXMLValue(root, "IndexInfo/Description", ""),
        AdvancedCardClass = GetXMLValue(root, "IndexInfo/AdvancedCardClass", ""),
        Size = GetXMLValue(root, "IndexInfo/Size", 0L),
        Book = {
            Version = GetXMLValue(root, "IndexInfo/Book/Version", 0),
            ResourceCount = GetXMLValue(root, "IndexInfo/Book/ResourceCount", 0),
            ID = GetXMLValue(root, "IndexInfo/Book/ID", ""),
            Code = GetXMLValue(root, "IndexInfo/Book/Code", ""),
            TchId = GetXMLValue(root, "IndexInfo/Book/TchId", ""),
            Subject = GetXMLValue(root, "IndexInfo/Book/Subject", ""),
            Title = GetXMLValue(root, "IndexInfo/Book/Title", ""),
            Grade = GetXMLValue(root, "IndexInfo/Book/Grade", ""),
            Volumn = GetXMLValue(root, "IndexInfo/Book/Volumn", ""),
            Publisher = GetXMLValue(root, "IndexInfo/Book/Publisher", "")
        }
      };

      return indexInfo;
    }

    /// <summary>
    /// 获取节点
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="node">父节点</param>
    /// <param name="xpath">xpath</param>
    /// <param name="defaultvalue">默认值</param>
    /// <returns></returns>
    private static T GetXMLValue<T>(XmlNode node, string xpath, T defaultvalue)
    {
      T result = defaultvalue;
      try
      {
        // The default fixes the target type: 0L reads a long, 0 an int and "" a string.
        XmlNode xmlNode = node.SelectSingleNode(xpath);
        if (xmlNode != null)
        {
          // A missing node leaves the default. Text that Convert.ChangeType cannot turn into T is
          // logged and also leaves the default, so "abc" read with default 0 gives 0.
          result = (T)Convert.ChangeType(xmlNode.InnerText, typeof(T));
        }
      }
      catch (Exception ex)
      {
        LogUtil.Log.Error(ex);
      }
      return result;
    }

    /// <summary>
    /// 反序列化资源对象
    /// </summary>
    /// <param name="root">文件根节点</param>
    /// <returns></returns>
    private static ResourceObject GetResourceObjectFromXML(XmlNode root)
    {
      ResourceObject resObj = new ResourceObject();

      resObj.IndexInfo = GetResourceIndexFromXML(root);
      resObj.ReferID = GetXMLValue(root, "ReferID", "");
      resObj.Width = GetXMLValue(root, "Width", 0);
      resObj.Height = GetXMLValue(root, "Height", 0);

      //附件
      XmlNode xmlNodeAtt = root.SelectSingleNode("Attachments");
      // Attachments and ExtendInfo are optional. When absent, the lists keep whatever
      // ResourceObject starts with.
      if (xmlNodeAtt != null)
      {
        foreach (XmlNode n in xmlNodeAtt.ChildNodes)
        {
          ResourceFile res = new ResourceFile();

          res.FileName = GetXMLValue(n, "FileName", "");
          res.FileType = GetXMLValue(n, "FileType", "");
          resObj.Attachments.Add(res);
        }
      }

      //拓展属性
      XmlNode xmlExt = root.SelectSingleNode("ExtendInfo");
      if (xmlExt != null)
      {
        foreach (XmlNode n in xmlExt.ChildNodes)
        {
          ResourceExtendInfo info = new ResourceExtendInfo();
          // GetEnumFromString only accepts enum names, so a numeric value such as "0" gives the
          // enum's default value.
          info.ExtendInfoType = GetEnumFromString<ExtendInfoType>(GetXMLValue(n, "ExtendInfoType", "0"));

          XmlNode xmlPropertiesNode = n.SelectSingleNode("Properties");
          if (xmlPropertiesNode != null)
          {
            foreach (XmlNode nn in xmlPropertiesNode.ChildNodes)
            {
              ExtendProperty ext = new ExtendProperty();
              ext.Key = GetEnumFromString<KeyProperty>(GetXMLValue(nn, "Key", "0"));
              try
              {
                // -100 marks a value that was missing or not an integer. For example, "42" stays
                // the int 42, "abc" gives -100 and is re-read as the string "abc", and a literal
                // "-100" also ends up as the string "-100".
                ext.Value = GetXMLValue(nn, "Value", -100);
                if ((int.Parse(ext.Value.ToString()) == -100))
                {
                  ext.Value = GetXMLValue(nn, "Value", "");
                }
              }
              catch
              {
                ext.Value = "";
              }
              info.Properties.Add(ext);
            }
          }
          if (resObj.ExtendInfo == null)
          {
            resObj.ExtendInfo = new List<ResourceExtendInfo>();
          }
          resObj.ExtendInfo.Add(info);
        }
      }

      return resObj;
    }

    /// <summary>
    /// 手动XML反序列化
    /// </summary>
    /// <param name="filePath">对应xml文件全路径</param>
    /// <param name="type">指定类型</param>
    /// <returns></returns>
    private static object ManualDeserializeFromXML(string filePath, Type type)
    {
      object result = null;
      // Only ResourcePackage and ResourceObject are handled; any other type gives null.
      if (type == typeof(ResourcePackage))
      {
        result = ManualDeserializeResourcePackageFromXML(filePath);
      }
      else if (type == typeof(ResourceObject))
      {
        result = ManualDeserializeResourceObjectFromXML(filePath);
      }
      return result;
    }

    /// <summary>
    /// 枚举值是否存在
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private static bool IsExistEnumValue(Type type, string value)
    {
      // The match is exact and case-sensitive against enum names, so "card" does not match a name
      // spelled "Card", and numeric text never matches.
      foreach (string s in Enum.GetNames(type))
      {
        if (s == value)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// 获得指定类型的枚举变量
    /// </summary>
    /// <typeparam name="T">枚举类型</typeparam>
    /// <param name="text">枚举文本</param>
    /// <returns>枚举变量</returns>
    private static T GetEnumFromString<T>(string text)
    {
      var result = default(T);
      try
      {
        // Text that is not a known name leaves default(T), the enum member with value 0. The
        // Enum.Parse call is guarded, so unknown values never throw from here.
        if (IsExistEnumValue(typeof(T), text))
        {
          result = (T)Enum.Parse(typeof(T), text);
        }
      }
      catch (Exception)
      {
        //这里枚举中没有函数(此函数为XML反序列化使用)
      }
      return result;
    }
#endregion
  }
}
