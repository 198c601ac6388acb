/*
 * Keeps library resource records in a SQLite file named VirLab.db3 under a base folder, and lets
 * callers add, update, delete, look up, count, page through and merge them. The constructor
 * normalizes the folder, builds the connection string and, when the file does not exist yet,
 * creates it with its tables and a default subject list. Each data method creates its own
 * SQLiteHelper from that connection string and runs parameterized SQL. Query and count text is
 * built from a QueryParam by BulidParam and BuildCountParam, which check every column name and
 * sort direction against fixed lists because those go into the SQL text itself. Merge attaches a
 * second database file and copies its Resource rows into this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VirLib.Model;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;

namespace VirLib
{
    /// <summary>
    /// One instance per library folder; it also serves the subject and phase name lists read from
    /// the same file.
    /// </summary>
    internal class VirLibAccess : IVirLibAccess, ISubject, IPhase
    {
        /// <summary>
        /// Each instance keeps its own connection string, so it uses the file in its own base
        /// folder.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Folder of the library, always ending in a backslash once the constructor has run;
        /// GetAllPhase and GetAllSubject join it with dbName to re-run CreateTables.
        /// </summary>
        private string basePath;
        /// <summary>
        /// File name shared by every instance; only the folder differs between libraries.
        /// </summary>
        private static string dbName = "VirLab.db3";


        /// <summary>
        /// Falls back to the application's base directory as the library folder.
        /// </summary>
        private VirLibAccess() : this(AppDomain.CurrentDomain.BaseDirectory)
        {

        }

        /// <summary>
        /// The file is created on the first construction for a folder, so a new instance never has
        /// to be initialized by the caller.
        /// </summary>
        public VirLibAccess(string basePath)
        {
            //规范化库的存储路径
            if (!basePath.EndsWith(@"\"))
            {
                // Reached only when the path lacks a trailing backslash, so "C:\lib" becomes
                // "C:\lib\" and "C:\lib\" is kept as it is.
                basePath = basePath.TrimEnd(new char[] { '\\' });
                basePath += @"\";
            }

            // Stored after normalizing, so basePath + dbName always yields "...\VirLab.db3".
            this.basePath = basePath;

            //拼装连接字符串
            connectionString = @"Data Source=" + basePath + dbName + ";BinaryGUID=False";

            //初始化数据库（包括创建数据表）
            CreateTables(basePath + dbName);
        }

        #region IVirLibAccess 成员
        /// <summary>
        /// 创建一个新的资源对象
        /// </summary>
        /// <param name="res">资源需要的信息</param>
        public string Add(Model.Resource res)
        {
            //构建一个Guid并用其作为资源的唯一标识
            string id = Guid.NewGuid().ToString();
            // All eleven columns are bound as parameters, so titles or keywords that contain
            // quotes reach the database unchanged.
            string strSql = @"insert into Resource(Id,Title,Keyword,Package,Phase,Subject,Thumbnail,StartFile,Sort,Reserver1,Reserver2) values(@Id,@Title,@Keyword,@Package,@Phase,@Subject,@Thumbnail,@StartFile,@Sort,@Reserver1,@Reserver2)";

            SQLiteParameter[] param = new SQLiteParameter[]{
                new SQLiteParameter("@Id",id),
                new SQLiteParameter("@Title",res.Title),
                new SQLiteParameter("@Keyword",res.Keyword),
                new SQLiteParameter("@Package",res.Package),
                new SQLiteParameter("@Phase",res.Phase),
                new SQLiteParameter("@Subject",res.Subject),
                new SQLiteParameter("@Thumbnail",res.Thumbnail),
                new SQLiteParameter("@StartFile",res.StartFile),
                new SQLiteParameter("@Sort",res.Sort),
                new SQLiteParameter("@Reserver1",res.Reserver1),
                new SQLiteParameter("@Reserver2",res.Reserver2)
            };

            // A new helper per call; no connection is kept open between calls.
            SQLiteHelper helper = new SQLiteHelper(connectionString);
            int result = helper.ExecuteNonQuery(CommandType.Text, strSql, param);

            // A row count of zero or less means nothing was inserted, and the caller gets an empty
            // string instead of the new id.
            if (result <= 0)
                return string.Empty;

            return id;
        }

        /// <summary>
        /// 删除指定的资源对象
        /// </summary>
        /// <param name="id">资源对象的唯一标识</param>
        public int Delete(string id)
        {
            string strSql = @"delete from Resource where Id=@Id";

            SQLiteParameter[] param = new SQLiteParameter[]{
                new SQLiteParameter("@Id",id)
            };
            SQLiteHelper helper = new SQLiteHelper(connectionString);
            // Returns the number of rows removed: 0 when no row has this id, at most 1 in a table
            // created by CreateTables, where Id is unique.
            return helper.ExecuteNonQuery(CommandType.Text, strSql, param);
        }

        /// <summary>
        /// 更新指定的资源对象
        /// </summary>
        /// <param name="id">资源对象的唯一标识</param>
        public int Update(string id, Model.Resource newRes)
        {
            // Every column is overwritten, so fields left unset in newRes replace the stored
            // values; the result is the number of rows changed, 0 for an unknown id.
            string strSql = @"update Resource set Title=@Title,Keyword=@Keyword,Package=@Package,Phase=@Phase,Subject=@Subject,Thumbnail=@Thumbnail,StartFile=@StartFile,Sort=@Sort,Reserver1=@Reserver1,Reserver2=@Reserver2 where Id=@Id";

            SQLiteParameter[] param = new SQLiteParameter[]{
                new SQLiteParameter("@Id",id),
                new SQLiteParameter("@Title",newRes.Title),
                new SQLiteParameter("@Keyword",newRes.Keyword),
                new SQLiteParameter("@Package",newRes.Package),
                new SQLiteParameter("@Phase",newRes.Phase),
                new SQLiteParameter("@Subject",newRes.Subject),
                new SQLiteParameter("@Thumbnail",newRes.Thumbnail),
                new SQLiteParameter("@StartFile",newRes.StartFile),
                new SQLiteParameter("@Sort",newRes.Sort),
                new SQLiteParameter("@Reserver1",newRes.Reserver1),
                new SQLiteParameter("@Reserver2",newRes.Reserver2)
            };
            SQLiteHelper helper = new SQLiteHelper(connectionString);
            return helper.ExecuteNonQuery(CommandType.Text, strSql, param);
        }

        /// <summary>
        /// 根据设定的参数查询资源对象
        /// </summary>
        /// <param name="param">查询参数</param>
        public List<Model.Resource> QueryRes(QueryParam param)
        {
            List<SQLiteParameter> lstParams;
            // BulidParam fills lstParams with one parameter for every placeholder it writes into
            // strSql, so the two must be used together.
            string strSql = BulidParam(param, out lstParams);
            DbDataReader reader;

            //BulidParam中得到的lstParams为空，证明这是一次无条件查询
            if (lstParams != null && lstParams.Count > 0)
            {
                SQLiteParameter[] paramsSQLite = lstParams.ToArray();

                SQLiteHelper hepler = new SQLiteHelper(connectionString);
                reader = hepler.ExecuteReader(CommandType.Text, strSql, paramsSQLite);
            }
            else
            {
                SQLiteHelper helper = new SQLiteHelper(connectionString);
                reader = helper.ExecuteReader(CommandType.Text, strSql);
            }

            // An empty result set gives an empty list, never null.
            List<Model.Resource> lstRes = new List<Model.Resource>();

            while (reader.Read())
            {
                Model.Resource res = new Model.Resource();
                // ToString on a database NULL gives an empty string, so missing columns arrive as
                // "" rather than null.
                res.Id = reader["Id"].ToString();
                res.Keyword = reader["Keyword"].ToString();
                res.Package = reader["Package"].ToString();
                res.Phase = reader["Phase"].ToString();
                res.Reserver1 = reader["Reserver1"].ToString();
                res.Reserver2 = reader["Reserver2"].ToString();
                res.Sort = reader["Sort"].ToString();
                res.StartFile = reader["StartFile"].ToString();
                res.Subject = reader["Subject"].ToString();
                res.Thumbnail = reader["Thumbnail"].ToString();
                res.Title = reader["Title"].ToString();

                lstRes.Add(res);
            }

            reader.Close();

            return lstRes;
        }

        /// <summary>
        /// One page of QueryRes: page 3 with pageSize 15 gives rows 31 to 45. totalCount is the
        /// number of all matches; a page of 0 or less returns them all.
        /// </summary>
        public List<Model.Resource> QueryResByPage(QueryParam param, ref int totalCount, int page = -1, int pageSize = 15)
        {
            // The full result is loaded and sliced in memory, so totalCount is set from the
            // unpaged list before slicing.
            List<Model.Resource> lstRes = QueryRes(param);
            totalCount = lstRes.Count;
            if (page > 0)
                lstRes = lstRes.Skip((page - 1) * pageSize).Take(pageSize).ToList();
            return lstRes;
        }

        /// <summary>
        /// 查询库中含有多少满足查询参数的资源对象
        /// </summary>
        public int QueryCount(Model.QueryParam param)
        {
            List<SQLiteParameter> lstParams;
            // Counting uses only CountParam, one column-equals-value filter; the Equal, Greater
            // and Less filters used by QueryRes are ignored here.
            string strSql = BuildCountParam(param, out lstParams);

            object obj;
            if (lstParams != null && lstParams.Count > 0)
            {
                SQLiteParameter[] paramsSQLite = lstParams.ToArray();

                SQLiteHelper hepler = new SQLiteHelper(connectionString);
                obj = hepler.ExecuteScalar(CommandType.Text, strSql, paramsSQLite);
            }
            else
            {
                SQLiteHelper helper = new SQLiteHelper(connectionString);
                obj = helper.ExecuteScalar(CommandType.Text, strSql);
            }

            // SQLite returns count() as a 64-bit integer, which is converted to int here.
            return Convert.ToInt32(obj);
        }


        /// <summary>
        /// 将另一个资源库中的资源file融入到当前资源库中
        /// </summary>
        /// <param name="sourceDb">资源库</param>
        public bool Merge(string sourceDb)
        {
            // Rows whose Id already exists are dropped without error in a table created by
            // CreateTables, because its Id column is declared UNIQUE ON CONFLICT IGNORE.
            return importData(sourceDb, "Resource");   
        }

        public List<string> GetAllPhase()
        {
            // Only recreates the file, tables and default subjects when VirLab.db3 is missing;
            // otherwise it does nothing.
            CreateTables(basePath + dbName);

            // The Phase table is created empty and nothing in this class inserts into it, so a new
            // library returns an empty list here.
            String strSql = @"select [Name] from [Phase]";
            SQLiteHelper helper = new SQLiteHelper(connectionString);
            DbDataReader reader = helper.ExecuteReader(CommandType.Text, strSql);

            List<string> items = new List<string>();
            while (reader.Read())
            {
                items.Add(reader[0].ToString());
            }
            reader.Close();
            return items;
        }

        public List<string> GetAllSubject()
        {
            CreateTables(basePath + dbName);

            // Only the Name column is read; with no order by clause, the row order is whatever
            // SQLite returns.
            String strSql = @"select [Name] from [Subject]";
            SQLiteHelper helper = new SQLiteHelper(connectionString);
            DbDataReader reader = helper.ExecuteReader(CommandType.Text, strSql);

            List<string> items = new List<string>();
            while (reader.Read())
            {
                items.Add(reader[0].ToString());
            }
            reader.Close();
            return items;
        }

        #endregion


        private bool importData(String fileLoc, String table)
        {
            // Single quotes in the path are doubled so the file name stays one SQL string literal;
            // the table name goes in unquoted, and Merge passes "Resource". The insert copies
            // columns by position, so both tables need the same column order.
            String strSql = "ATTACH '" + fileLoc.Replace("'", "''") + "' AS TOMERGE;BEGIN;insert into " + table + " select * from TOMERGE." + table + "; COMMIT;";
            int i = 0;
            try
            {
                SQLiteHelper helper = new SQLiteHelper(connectionString);
                i = helper.ExecuteNonQuery(strSql, false);
                // Any non-negative count counts as success, including zero rows copied.
                return (i >= 0) ? true : false;
            }
            catch (Exception)
            {
                // Exceptions from attaching or copying reach the caller unchanged.
                throw;
            }
        }

        private string GetResourcePackage(string id)
        {
            // Returns the package of the matching resource, or an empty string when no row has
            // this id.
            Resource res = GetResourceByID(id);
            if (res != null)
                return res.Package;
            else
                return string.Empty;
        }

        public Resource GetResourceByID(string id)
        {
            // Parameterized on Id; reading stops after the first row.
            string strSql = @"select * from Resource where Id=@Id";

            SQLiteParameter[] param = new SQLiteParameter[]{
                new SQLiteParameter("@Id",id)
            };

            SQLiteHelper helper = new SQLiteHelper(connectionString);
            DbDataReader reader = helper.ExecuteReader(CommandType.Text, strSql, param);

            Resource res = null;
            // No matching row leaves res null, and the caller must check for that.
            if (reader.Read())
            {
                res = new Resource();
                res.Id = reader["Id"].ToString();
                res.Keyword = reader["Keyword"].ToString();
                res.Package = reader["Package"].ToString();
                res.Phase = reader["Phase"].ToString();
                res.Reserver1 = reader["Reserver1"].ToString();
                res.Reserver2 = reader["Reserver2"].ToString();
                res.Sort = reader["Sort"].ToString();
                res.StartFile = reader["StartFile"].ToString();
                res.Subject = reader["Subject"].ToString();
                res.Thumbnail = reader["Thumbnail"].ToString();
                res.Title = reader["Title"].ToString();
            }

            reader.Close();

            return res;
        }

        #region 构建查询参数
        /// <summary>
        /// A null param returns empty SQL text with a null list; with no CountParam key the text is
        /// "select count(Id) from Resource" after trimming.
        /// </summary>
        private string BuildCountParam(Model.QueryParam param, out List<SQLiteParameter> lstParam)
        {
            if (param == null)
            {
                lstParam = null;
                return string.Empty;
            }

            StringBuilder bulider = new StringBuilder();
            bulider.Append(@"select count(Id) from Resource ");

            lstParam = new List<SQLiteParameter>();

            KeyValuePair<string, string> countParam = param.CountParam;

            if (!string.IsNullOrEmpty(countParam.Key))
            {
                // The key is validated because it goes into the SQL text both as the column and as
                // the parameter name; for key "Subject" the text becomes "... where
                // Subject=@Subject".
                CheckColumn(countParam.Key);
                bulider.Append("where ");
                bulider.Append(param.CountParam.Key + "=@" + param.CountParam.Key);
                lstParam.Add(new SQLiteParameter("@" + param.CountParam.Key, param.CountParam.Value));
            }
            return bulider.ToString().Trim();
        }

        private string BulidParam(Model.QueryParam param, out List<SQLiteParameter> lstParam)
        {
            if (param == null)
            {
                lstParam = null;
                return string.Empty;
            }

            lstParam = new List<SQLiteParameter>();

            StringBuilder bulider = new StringBuilder();
            bulider.Append(@"select * from Resource ");

            // HasBulid records whether "where " was written; lastJoin holds the last joiner
            // appended so exactly that many characters can be cut afterwards.
            bool HasBulid = false;
            string lastJoin = string.Empty;

            if (param.EqualParam.Count > 0)
            {
                bulider.Append("where ");
                HasBulid = true;

                foreach (var pair in param.EqualParam)
                {
                    CheckColumn(pair.Key);
                    //对于查找标题因为使用"=",所以需要使用Like替代进行模糊匹配
                    if (pair.Key == "Title")
                    {
                        // The value is wrapped in % wildcards, so "map" matches any title
                        // containing "map".
                        bulider.Append(pair.Key + " LIKE @" + pair.Key + " ");
                        bulider.Append("or ");
                        lastJoin = "or ";

                        lstParam.Add(new SQLiteParameter("@" + pair.Key, "%" + pair.Value + "%"));
                    }
                    else if (pair.Key == "Keyword")
                    {
                        // Each comma-separated keyword gets its own numbered parameter, Keyword0,
                        // Keyword1 and so on, ORed together; an empty value still yields one "%%"
                        // pattern, which matches every non-null Keyword.
                        string[] keywords = pair.Value.Split(new char[] { ',' });
                        int index = 0;
                        foreach (var keyword in keywords)
                        {
                            string paramName = "@" + pair.Key + index++;
                            bulider.Append(pair.Key + " LIKE " + paramName + " ");
                            bulider.Append("or ");
                            lastJoin = "or ";

                            lstParam.Add(new SQLiteParameter(paramName, "%" + keyword + "%"));
                        }
                    }
                    else
                    {
                        // Any other column is an exact match joined with "and ".
                        bulider.Append(pair.Key + "=@" + pair.Key + " ");
                        bulider.Append("and ");
                        lastJoin = "and ";

                        lstParam.Add(new SQLiteParameter("@" + pair.Key, pair.Value));
                    }
                }
            }

            if (param.GreaterParam.Count > 0)
            {
                if (!HasBulid)
                {
                    bulider.Append("where ");
                    HasBulid = true;
                }

                foreach (var pair in param.GreaterParam)
                {
                    CheckColumn(pair.Key);
                    bulider.Append(pair.Key + ">@" + pair.Key + " ");
                    bulider.Append("and ");
                    lastJoin = "and ";

                    lstParam.Add(new SQLiteParameter("@" + pair.Key, pair.Value));
                }
            }

            if (param.LessParam.Count > 0)
            {
                if (!HasBulid)
                {
                    bulider.Append("where ");
                    HasBulid = true;
                }

                foreach (var pair in param.LessParam)
                {
                    CheckColumn(pair.Key);
                    // The "_lt" suffix keeps the parameter name apart from the one a GreaterParam
                    // entry on the same column creates, so a range such as Sort > a and Sort < b
                    // binds both values.
                    bulider.Append(pair.Key + "<@" + pair.Key + "_lt ");
                    bulider.Append("and ");
                    lastJoin = "and ";

                    lstParam.Add(new SQLiteParameter("@" + pair.Key + "_lt", pair.Value));
                }
            }

            // Every branch that sets HasBulid also sets lastJoin, so this cuts exactly the
            // trailing "and " or "or ".
            if (HasBulid)
                bulider.Remove(bulider.Length - lastJoin.Length, lastJoin.Length);

            if (param.GroupParam.Count > 0)
            {
                HasBulid = true;
                // Group columns are checked and joined by ", "; the last separator is removed just
                // below.
                bulider.Append(" group by ");
                foreach (var pair in param.GroupParam)
                {
                    bulider.Append(CheckColumn(pair.Key) + ", ");
                }

                bulider.Remove(bulider.Length - 2, 2);
            }

            if (param.OrderParam.Count > 0)
            {
                HasBulid = true;
                bulider.Append(" order by ");
                foreach (var pair in param.OrderParam)
                {
                    // An empty direction leaves "Sort , ", which after the two-character cut and
                    // the final Trim becomes "order by Sort" with SQL's default ascending order.
                    bulider.Append(CheckColumn(pair.Key) + " " + CheckDirection(pair.Value) + ", ");
                }

                bulider.Remove(bulider.Length - 2, 2);
            }

            return bulider.ToString().Trim();
        }

        /// <summary>
        /// The case-insensitive match accepts "title" as well as "Title", but the name is returned
        /// as given.
        /// </summary>
        private static string CheckColumn(string name)
        {
            string[] columns = { "Id", "Title", "Keyword", "Package", "Phase", "Subject", "Thumbnail", "StartFile", "Sort", "Reserver1", "Reserver2" };
            if (name == null || !columns.Contains(name, StringComparer.OrdinalIgnoreCase))
                throw new ArgumentException("Unknown column: " + name);
            return name;
        }

        /// <summary>
        /// Accepts only an empty direction, "asc" or "desc" in any case, and returns it trimmed.
        /// </summary>
        private static string CheckDirection(string direction)
        {
            string dir = (direction ?? string.Empty).Trim();
            if (dir.Length == 0
                || dir.Equals("asc", StringComparison.OrdinalIgnoreCase)
                || dir.Equals("desc", StringComparison.OrdinalIgnoreCase))
                return dir;
            throw new ArgumentException("Unknown sort direction: " + direction);
        }
        #endregion




        #region 数据库创建方法
        /// <summary> 
        /// 创建数据库文件
        /// </summary> 
        /// <param name="dbName">数据库文件名</param> 
        private bool CreateDB(string dbName)
        {
            try
            {
                // Returns true only when the file is created now; an existing file gives false,
                // which CreateTables reads as "already set up".
                if (!File.Exists(dbName))
                {
                    //注，创建文件类型必须为sqlite3类型 
                    SQLiteConnection.CreateFile(dbName);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Returns false without touching an existing file, so the schema and default subjects are
        /// written only when the file is new.
        /// </summary>
        private bool CreateTables(string dbName)
        {
            if (!CreateDB(dbName))
                return false;
            try
            {
                // Sets the field to the same value the constructor builds, since both use the same
                // folder and file name.
                connectionString = @"Data Source=" + dbName + ";BinaryGUID=False";

                SQLiteConnection conn = new SQLiteConnection(connectionString);
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();

                // All three CREATE TABLE statements run in one command; Resource.Id uses ON
                // CONFLICT IGNORE, so duplicate inserts are dropped instead of raising an error.
                string strSql = @"CREATE TABLE [Subject] ([Id] VARCHAR(200) NOT NULL, [Name] VARCHAR(100) NOT NULL, [RefId] VARCHAR(100)); CREATE TABLE [Phase] ([Id] VARCHAR(200) NOT NULL, [Name] VARCHAR(100) NOT NULL, [RefId] VARCHAR(100));" +
                   @"CREATE TABLE [Resource] ([Id] VARCHAR(200) NOT NULL UNIQUE ON CONFLICT IGNORE,[Title] TEXT NOT NULL,[Keyword] TEXT,[Package] TEXT NOT NULL,[Phase] VARCHAR(100),[Subject] VARCHAR(100),[Thumbnail] TEXT,[StartFile] TEXT,[Sort] VARCHAR(50),[Reserver1] TEXT,[Reserver2] TEXT)";

                cmd.CommandText = strSql;
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
                conn.Close();

                // Each subject is inserted with its own open, command and close on the same
                // connection object; the values go into the SQL text straight from
                // BuildDefaultSubjects' list.
                List<Model.Subject> lstSubject = BuildDefaultSubjects();
                foreach (var sub in lstSubject)
                {
                    conn.Open();
                    SQLiteCommand cmd2 = new SQLiteCommand();
                    string strSql2 = @"insert into [Subject] values ('" + sub.Id + "','" + sub.Name + "','" + sub.RefId + "')";
                    cmd2.CommandText = strSql2;
                    cmd2.Connection = conn;
                    cmd2.ExecuteNonQuery();
                    conn.Close();
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds 25 subjects, each with a fresh GUID Id; the RefId codes are not in list order, so
        /// "00" comes near the end.
        /// </summary>
        private List<Model.Subject> BuildDefaultSubjects()
        {
            List<Model.Subject> lstSubject = new List<Model.Subject>();

            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "语文", RefId = "01" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "数学", RefId = "02" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "英语", RefId = "03" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "音乐", RefId = "04" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "物理", RefId = "05" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "化学", RefId = "06" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "品德与生活", RefId = "07" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "历史与社会", RefId = "08" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "美术", RefId = "09" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "品德与社会", RefId = "10" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "思想品德", RefId = "11" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "历史", RefId = "12" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "生物", RefId = "13" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "地理", RefId = "14" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "品德类", RefId = "15" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "历史类", RefId = "18" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "汉语", RefId = "16" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "演示", RefId = "17" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "科学", RefId = "19" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "其他", RefId = "00" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "语言", RefId = "20" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "艺术", RefId = "21" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "健康", RefId = "22" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "社会", RefId = "23" });
            lstSubject.Add(new Model.Subject { Id = Guid.NewGuid().ToString(), Name = "多元智能", RefId = "24" });
            return lstSubject;
                    
        }
        #endregion
    }
}
