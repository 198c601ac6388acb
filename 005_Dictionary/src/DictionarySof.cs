/*
 * Reads and writes dictionary words in an SQLite database through one static connection that all
 * instances share. The static constructor opens that connection from the folder that
 * DictionaryPath resolves. Each instance adds to a count, and disposing the last one closes the
 * connection; the next instance built after that reopens it. Lookups run SQL from DictionarySql
 * and turn each joined row of Word, WordTranslation and ExampleSentence into a WordItem. SaveWord
 * chooses insert or update, and both write the word row, its translations and its joined example
 * sentences in one transaction that is rolled back and rethrown on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Utils;
using DokanLib;
using System.Data.SQLite;
using System.Data;

namespace Dictionary
{
    public class DictionarySof : IDictionary, IDisposable
    {
        /// <summary>
        /// Shared by every instance. It is null when no dictionary folder was found or after the
        /// last instance was disposed, and in that case InnerListWords returns an empty list.
        /// </summary>
        private static IDBAccess dbConnection;
        private static string dictionaryPath;
        private static readonly object connectionLock = new object();
        /// <summary>
        /// Number of constructed instances not yet disposed. It is guarded by connectionLock
        /// together with connectionClosed.
        /// </summary>
        private static int instanceCount;
        /// <summary>
        /// Set when the last Dispose closed the connection. The static constructor runs only once,
        /// so the next instance constructor must reopen the connection itself.
        /// </summary>
        private static bool connectionClosed;
        /// <summary>
        /// Makes a second Dispose on the same instance do nothing, so instanceCount is not
        /// decremented twice.
        /// </summary>
        private bool disposed;

        static DictionarySof()
        {
            OpenConnection();
        }

        public DictionarySof()
        {
            // The check, the reopen and the count change share one lock, so two constructors
            // cannot both reopen and cannot race with Dispose closing the connection.
            lock (connectionLock)
            {
                if (connectionClosed)
                {
                    OpenConnection();
                    connectionClosed = false;
                }
                instanceCount++;
            }
        }

        /// <summary>
        /// Leaves dbConnection unchanged when DictionaryPath is empty. Otherwise it opens
        /// dictionary.db3 in that folder, or a database at a fixed absolute path when that file is
        /// missing.
        /// </summary>
        private static void OpenConnection()
        {
            if (!string.IsNullOrEmpty(DictionaryPath))
            {
                string dictionaryDBFile = Path.Combine(DictionaryPath, @"dictionary.db3");
                if (File.Exists(dictionaryDBFile))
                {
                    // An empty file gets the tables of dictionary.sql, shipped in this assembly.
                    dbConnection = DBAccess.OpenOrCreate(dictionaryDBFile, "", () => typeof(DictionarySof).Assembly.GetManifestResourceStream("Dictionary.dictionary.sql"));
                }
                else
                {
                    dbConnection = new DBAccess(@"E:\Project\SE_bbt2.0\01.Sources\Publish\bbt20\resources\dictionary\dictionary.db3", "");
                }
            }
        }

        /// <summary>
        /// Returns the cached folder when it is set and still exists. Otherwise it mounts
        /// resources_base/dictionary.dat from the parent of the application base directory and
        /// returns the path the mount reports. It returns an empty string when the .dat file is
        /// absent.
        /// </summary>
        public static string DictionaryPath
        {
            get
            {
                if (!string.IsNullOrEmpty(dictionaryPath) && Directory.Exists(dictionaryPath))
                {
                    return dictionaryPath;
                }

                string programPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                programPath = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
                string dataFile = Path.Combine(programPath, "resources_base", "dictionary.dat");
                if (File.Exists(dataFile))
                {
                    MountedResourceItem item = MountedResourceItem.MountFile(dataFile);
                    return item.MountToPath;
                }
                return string.Empty;
            }
        }

        #region IDictionary Members
        /// <summary>
        /// Returns one WordItem per joined row whose Audio equals audioId exactly. The id is
        /// quote-escaped and embedded in the SQL text rather than bound as a parameter.
        /// </summary>
        public List<WordItem> ListWordsByAudioId(string audioId)
        {
            string sql = string.Format(@"SELECT w.*,t.[Grammar],t.[Translation],e.[Text],e.[Translation] AS SentTranslation
                FROM Word AS w, WordTranslation AS t, ExampleSentence AS e 
                WHERE t.[Id]=w.[Id] AND e.[Id]=w.[Id] AND w.Audio='{0}'",
                DictionarySql.ReplaceQuotes(audioId));

            SQLiteDataReader dr = dbConnection.QuerySql(sql);
            List<WordItem> items = new List<WordItem>();
            while (dr.Read())
            {
                WordItem item = DatReaderToWordItem(dr);
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// Matching ignores case. match true requires the whole word to match, and false accepts
        /// any word that contains keywords.
        /// </summary>
        public List<WordItem> ListWords(string keywords, bool match)
        {
            return InnerListWords(keywords, match, false);
        }

        /// <summary>
        /// Same as ListWords, but limited to rows whose Flag equals 1.
        /// </summary>
        public List<WordItem> ListNewWords(string keywords, bool match)
        {
            return InnerListWords(keywords, match, true);
        }

        /// <summary>
        /// Updates only when the item has a non-blank Id and a word equal to Word, ignoring case,
        /// already exists; the stored row is updated and the item takes its Id. Otherwise it
        /// inserts. A null Id throws at Trim.
        /// </summary>
        public void SaveWord(WordItem wordItem)
        {
            string wordId = wordItem.Id.Trim();
            if (!string.IsNullOrEmpty(wordId))
            {
                // The supplied Id only decides whether a lookup happens. If the word is not
                // stored, the insert still uses the item's own Id, and a blank Id also leads to an
                // insert.
                wordId = QueryWordId(wordItem.Word);
            }

            if (!string.IsNullOrEmpty(wordId))
            {
                wordItem.Id = wordId;
                UpdateWord(wordItem);
            }
            else
            {
                AddNewWord(wordItem);
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposes the shared static connection once the last live instance is disposed. A later
        /// instance opens it again.
        /// </summary>
        public void Dispose()
        {
            lock (connectionLock)
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                instanceCount--;
                if (instanceCount == 0 && dbConnection != null)
                {
                    dbConnection.Dispose();
                    dbConnection = null;
                    connectionClosed = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Inserts the word row, then its translations, then its example sentences, all in one
        /// transaction. Any exception rolls back every row written so far and is rethrown. The
        /// item's Id is bound as an Int32 for every row, so all three tables share it.
        /// </summary>
        private void AddNewWord(WordItem wordItem)
        {
            try
            {
                dbConnection.BeginTransaction();

                string para = string.Empty;
                try
                {
                    // InitParamtersList returns a name for a new parameter list. The finally
                    // clears that list even when ExecuteSql throws.
                    para = dbConnection.InitParamtersList();
                    dbConnection.AddParamter(para, "@Id", wordItem.Id, DbType.Int32);
                    dbConnection.AddParamter(para, "@Word", wordItem.Word, DbType.String);
                    dbConnection.AddParamter(para, "@Spell", wordItem.Spell, DbType.String);
                    dbConnection.AddParamter(para, "@Image", wordItem.Picture, DbType.String);
                    dbConnection.AddParamter(para, "@Audio", wordItem.AudioId, DbType.String);
                    //Flag最低位。0：正常词语；1：新词。
                    dbConnection.AddParamter(para, "@Flag", wordItem.NewWord ? 1 : 0, DbType.Int32);
                    dbConnection.AddParamter(para, "@Remark1", wordItem.Remark1, DbType.AnsiStringFixedLength);
                    dbConnection.AddParamter(para, "@Remark2", wordItem.Remark2, DbType.AnsiStringFixedLength);
                    dbConnection.ExecuteSql(DictionarySql.ADD_WORD, para);
                }
                finally
                {
                    dbConnection.ParamtersClear(para);
                }
                SaveWordTranslation(wordItem);
                SaveExampleSentence(wordItem);
                dbConnection.CommitTransaction();
            }
            catch (Exception ex)
            {
                dbConnection.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Deletes the word's existing translation and example-sentence rows before writing them
        /// again, so a save replaces those child rows instead of adding duplicates. All steps share
        /// one transaction, and a failure rolls them all back.
        /// </summary>
        private void UpdateWord(WordItem wordItem)
        {
            try
            {
                dbConnection.BeginTransaction();
                DeleteById(DictionarySql.DEL_WORD_TRANSLATION, wordItem.Id);
                DeleteById(DictionarySql.DEL_EXAMPLE_SENTENCE, wordItem.Id);
                string para = string.Empty;
                try
                {
                    para = dbConnection.InitParamtersList();
                    dbConnection.AddParamter(para, "@Id", wordItem.Id, DbType.Int32);
                    dbConnection.AddParamter(para, "@Word", wordItem.Word, DbType.String);
                    dbConnection.AddParamter(para, "@Spell", wordItem.Spell, DbType.String);
                    dbConnection.AddParamter(para, "@Image", wordItem.Picture, DbType.String);
                    dbConnection.AddParamter(para, "@Audio", wordItem.AudioId, DbType.String);
                    //Flag最低位。0：正常词语；1：新词。
                    dbConnection.AddParamter(para, "@Flag", wordItem.NewWord ? 1 : 0, DbType.Int32);
                    dbConnection.AddParamter(para, "@Remark1", wordItem.Remark1, DbType.AnsiStringFixedLength);
                    dbConnection.AddParamter(para, "@Remark2", wordItem.Remark2, DbType.AnsiStringFixedLength);
                    dbConnection.ExecuteSql(DictionarySql.UPDATE_WORD, para);
                }
                finally
                {
                    dbConnection.ParamtersClear(para);
                }
                SaveWordTranslation(wordItem);
                SaveExampleSentence(wordItem);
                dbConnection.CommitTransaction();
            }
            catch (Exception ex)
            {
                dbConnection.RollbackTransaction();
                throw ex;
            }
        }

        private void DeleteById(string sqlFormat, string id)
        {
            string para = string.Empty;
            try
            {
                para = dbConnection.InitParamtersList();
                dbConnection.AddParamter(para, "@Id", id, DbType.Int32);
                dbConnection.ExecuteSql(string.Format(sqlFormat, "@Id"), para);
            }
            finally
            {
                dbConnection.ParamtersClear(para);
            }
        }

        /// <summary>
        /// Writes all of the item's sentences as a single ExampleSentence row, joining texts and
        /// translations with backslashes. For example, sentences (A, a) and (B, b) give Text A\B
        /// and Translation a\b, which DatReaderToWordItem splits back. An empty list still inserts
        /// one row of empty strings, and that row reads back as one empty sentence.
        /// </summary>
        private void SaveExampleSentence(WordItem wordItem)
        {
            StringBuilder textStr = new StringBuilder();
            StringBuilder translStr = new StringBuilder();
            foreach (ExampleSentence sent in wordItem.ExampleSentences)
            {
                if (textStr.Length > 0)
                {
                    textStr.Append('\\');
                }
                if (translStr.Length > 0)
                {
                    translStr.Append('\\');
                }
                textStr.Append(sent.Text);
                translStr.Append(sent.Translation);
            }
            string para = string.Empty;
            try
            {
                para = dbConnection.InitParamtersList();
                dbConnection.AddParamter(para, "@Id", wordItem.Id, DbType.Int32);
                dbConnection.AddParamter(para, "@Text", textStr.ToString(), DbType.String);
                dbConnection.AddParamter(para, "@Translation", translStr.ToString(), DbType.String);
                dbConnection.AddParamter(para, "@Remark1", string.Empty, DbType.AnsiStringFixedLength);
                dbConnection.AddParamter(para, "@Remark2", string.Empty, DbType.AnsiStringFixedLength);
                dbConnection.ExecuteSql(DictionarySql.ADD_EXAMPLE_SENTENCE, para);
            }
            finally
            {
                dbConnection.ParamtersClear(para);
            }
        }

        /// <summary>
        /// Inserts one WordTranslation row per translation, each keyed by the word's Id. An empty
        /// list writes no rows, and the inner joins in the queries then no longer return the word.
        /// </summary>
        private void SaveWordTranslation(WordItem wordItem)
        {
            string para;
            foreach (WordTranslation xlat in wordItem.Translations)
            {
                para = string.Empty;
                try
                {
                    para = dbConnection.InitParamtersList();
                    dbConnection.AddParamter(para, "@Id", wordItem.Id, DbType.Int32);
                    dbConnection.AddParamter(para, "@Grammar", xlat.Grammar, DbType.String);
                    dbConnection.AddParamter(para, "@Translation", xlat.Translation, DbType.String);
                    dbConnection.AddParamter(para, "@Remark1", string.Empty, DbType.AnsiStringFixedLength);
                    dbConnection.AddParamter(para, "@Remark2", string.Empty, DbType.AnsiStringFixedLength);
                    dbConnection.ExecuteSql(DictionarySql.ADD_WORD_TRANSLATION, para);
                }
                finally
                {
                    dbConnection.ParamtersClear(para);
                }
            }
        }

        /// <summary>
        /// Lowercases and quote-escapes the word so it can be compared with LOWER(Word). Returns
        /// the Id of the first matching row as text, or an empty string when no row matches.
        /// </summary>
        private string QueryWordId(string word)
        {
            string sql = string.Format(DictionarySql.QUERY_WORD_EXIST, DictionarySql.ReplaceQuotes(word.ToLower()));
            SQLiteDataReader dr = dbConnection.QuerySql(sql);
            if (dr.Read())
            {
                return dr["Id"].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty list when no connection is open. Otherwise it returns one WordItem per
        /// row of the query built by GetWordQueryString, ordered by Id.
        /// </summary>
        private List<WordItem> InnerListWords(string keywords, bool match, bool newWord)
        {
            if (dbConnection == null)
            {
                return new List<WordItem>();
            }
            string sql = DictionarySql.GetWordQueryString(keywords, match, newWord);
            SQLiteDataReader dr = dbConnection.QuerySql(sql);
            List<WordItem> items = new List<WordItem>();
            while (dr.Read())
            {
                WordItem item = DatReaderToWordItem(dr);
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// Builds a WordItem from the current row. Each row carries one translation, so the item
        /// gets a single WordTranslation with empty grammar, and a word with two translation rows
        /// is read as two items. Example sentences come from the backslash-split Text and
        /// SentTranslation, paired by index and stopping at the shorter array. NewWord is not read
        /// from the row, so it stays false.
        /// </summary>
        private WordItem DatReaderToWordItem(SQLiteDataReader dataReader)
        {
            WordItem item = new WordItem();
            item.Id = dataReader["Id"].ToString();
            item.AudioId = dataReader["Audio"].ToString();
            item.Word = dataReader["Word"].ToString();
            item.Spell = dataReader["Spell"].ToString();
            item.Picture = dataReader["Image"].ToString();
            item.Remark1 = dataReader["Remark1"].ToString();
            item.Remark2 = dataReader["Remark2"].ToString();
            item.Translations = new List<WordTranslation>();
            item.Translations.Add(new WordTranslation("", dataReader["Translation"].ToString()));

            item.ExampleSentences = new List<ExampleSentence>();
            string[] sArray = dataReader["Text"].ToString().Split('\\');
            string[] translArray = dataReader["SentTranslation"].ToString().Split('\\');
            for (int i = 0; i < sArray.Length && i < translArray.Length; i++)
            {
                item.ExampleSentences.Add(new ExampleSentence(sArray[i], translArray[i]));
            }

            return item;
        }
    }
}
