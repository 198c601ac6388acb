/*
 * Keeps an e-book catalog as a JSON file at dbPath, with each book's resources in a folder under
 * ebookResDir named by its code. AllBooks loads the catalog once and caches it as a list. Lookups
 * filter that cached list. Import, Del and SaveOrUpdate change it and then rewrite the whole file
 * through CommitToDB.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Model;

namespace DiyEBook
{
    public class DiyEBookManager  : IDiyEBookManager
    {
        /// <summary>
        /// Stays null until AllBooks is first read, then holds the cached catalog that every change
        /// edits in place.
        /// </summary>
        private IList<Book> allListBook=null;
        private string dbPath;
        private string ebookResDir;

        /// <summary>
        /// Only stores the paths; nothing is read until AllBooks is first used.
        /// </summary>
        public DiyEBookManager(string dbpath,string ebookResDir)
        {
            this.dbPath = dbpath;
            this.ebookResDir = ebookResDir;
        }

        /// <summary>
        /// Loads the catalog from disk on first use only. Later calls to the public GetAllEBooks
        /// read the file again but do not replace this cached list.
        /// </summary>
        private IList<Book> AllBooks
        {
            get
            {
                if (allListBook==null)
                {
                    allListBook = GetAllEBooks();
                }
                return allListBook;
            }
        }

        public Book GetEBook(string bookCode)
        {
            // Matching ignores case under the current culture. SingleOrDefault returns null when
            // no book matches and throws if two or more do.
            return AllBooks.Where(b => string.Equals(b.IndexInfo.Code, bookCode, StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
        }

        public IList<Book> GetEBooks(string bookPublisher)
        {
            return AllBooks.Where(book => string.Equals(book.IndexInfo.Publisher, bookPublisher, StringComparison.CurrentCultureIgnoreCase)).ToList();
        }

        public IList<Book> GetEBooks(string gradeName, string volumn)
        {
            return AllBooks.Where(book =>
                book.IndexInfo.Grade.Equals(gradeName, StringComparison.CurrentCultureIgnoreCase) &&
                book.IndexInfo.Volumn.Equals(volumn, StringComparison.CurrentCultureIgnoreCase)).ToList();
        }

        public void Del(string bookCode)
        {
            // Unlike the lookups, this match is case-sensitive, so "m1" will not remove a book
            // coded "M1".
            var bookfound = AllBooks.Where(b => string.Equals(b.IndexInfo.Code, bookCode)).SingleOrDefault();
            if (bookfound != null)
            {
                AllBooks.Remove(bookfound);
                // The catalog file is rewritten before the folder is deleted, so the entry is gone
                // even if the deletion below fails.
                this.CommitToDB();

                try
                {
                    var dir = Path.Combine(ebookResDir, bookCode);
                    // Mounting of the folder is paused while it is removed. The finally block
                    // resumes it whether or not the deletion succeeds, and any error is only
                    // logged.
                    DokanLib.MountedResourceItem.PauseMount(dir);
                    Directory.Delete(dir, true);
                }
                catch (Exception e)
                {
                    Utils.LogUtil.Log.Error(e);
                }
                finally{
                    DokanLib.MountedResourceItem.ResumeMount();
                }
            }
        }

        public void Import(string bookzip)
        {
            // The namespace is the second part of the file name split on '_'. For example,
            // "math_G3A_v2.zip" gives ["math","G3A","v2"], so the namespace is "G3A".
            var tmp = Path.GetFileNameWithoutExtension(bookzip).Split('_');
            if (tmp.Length<2)
            {
                throw new InvalidOperationException("The ebook resource file name is not supported!");
            }
            var namespce = tmp[1];
            if (!IsInsideDirectory(ebookResDir, namespce))
            {
                throw new InvalidOperationException("The ebook resource file name is not supported!");
            }

            using (var zf = new ICSharpCode.SharpZipLib.Zip.ZipFile(bookzip))
            {
                // Every entry is checked before anything is extracted, so one entry that resolves
                // outside ebookResDir stops the whole import.
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zf)
                {
                    if (!IsInsideDirectory(ebookResDir, entry.Name))
                    {
                        throw new InvalidOperationException(string.Format("The ebook resource entry:{0} is not supported!", entry.Name));
                    }
                }
            }

            ICSharpCode.SharpZipLib.Zip.FastZip fz = new ICSharpCode.SharpZipLib.Zip.FastZip();
            fz.ExtractZip(bookzip, ebookResDir, string.Empty);

            // The book description is expected at <ebookResDir>/<namespace>/<namespace>.xml.
            string bookxml = Path.Combine(Path.Combine(ebookResDir, namespce), namespce + ".xml");
            if (!File.Exists(bookxml))
            {
                throw new FileNotFoundException(string.Format("Book xml:{0} not found!",bookxml));
            }
            var book = (Book)Utils.SerializeUtil.DeserializeFromXML(typeof(Book), File.ReadAllText(bookxml, Encoding.UTF8));

            this.SaveOrUpdate(book);
        }


        private static bool IsInsideDirectory(string baseDir, string relativePath)
        {
            // An empty base directory means the current directory. The trailing separator stops
            // "C:\res" from matching "C:\res2\x".
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves "..", so "../x" lands outside the root and gives false.
            string full = Path.GetFullPath(Path.Combine(root, relativePath));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void SaveOrUpdate(Book book)
        {
            if (book == null)
                return;

            bool isFound = false;
            // The book replaces an entry with the same case-sensitive code. If none exists, a copy
            // with its Units cleared is appended, so the catalog keeps no unit data for new books.
            for (int i = 0; i < AllBooks.Count; i++)
            {
                var bookfound=AllBooks[i];
                if (string.Equals(bookfound.IndexInfo.Code, book.IndexInfo.Code))
                {
                    AllBooks[i] = book;
                    isFound = true;
                    break;
                }
            }
            if (!isFound)
            {
                var copy = Utils.SerializeUtil.Copy(book);
                copy.Units.Clear();
                AllBooks.Add(copy);
            }

            this.CommitToDB();
        }

        private void CommitToDB()
        {
            // FileMode.Create truncates or creates the file, so the full list is written out each
            // time as UTF-8 JSON.
            using (FileStream fs = new FileStream(dbPath, FileMode.Create))
            {
                var bytes = Encoding.UTF8.GetBytes(Utils.SerializeUtil.SerializeToJSON(AllBooks));
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
            }
        }

        public IList<Book> GetAllEBooks()
        {
            IList<Book> results = new List<Book>();
            if (File.Exists(dbPath))
            {
                try
                {
                    var books = Utils.SerializeUtil.DeserializeFromJSON<List<Book>>(File.ReadAllText(dbPath, Encoding.UTF8));
                    if (books!=null)
                    {
                        foreach (var item in books)
                        {
                            var tmp = Path.Combine(ebookResDir, item.IndexInfo.Code);
                            // The thumbnail path is rebuilt from the code. For example, code "M1"
                            // gives <ebookResDir>/M1/M1_Thumbnail.jpg.
                            item.IndexInfo.Thumbnail = Path.Combine(tmp, item.IndexInfo.Code + "_Thumbnail.jpg");
                            // Books whose resource folder no longer exists are left out of the
                            // result.
                            if (Directory.Exists(tmp))
                            {
                                results.Add(item);
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    // An unreadable catalog is kept on disk, and the error is logged and passed on.
                    Utils.LogUtil.Log.Error(e);
                    throw;
                }
            }
            return results;
        }

        public void Import(Book book)
        {
            this.SaveOrUpdate(book);
        }
    }
}
