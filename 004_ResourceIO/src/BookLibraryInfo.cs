/*
 * Merges two book library catalogs into one: flat lists of grades, subjects, volumes, publishers
 * and book indexes, plus a tree that runs grade, subject, volume, publisher, book codes.
 * BookLibraryInfoMerger.Merge calls one Merge* method per part. Each part keeps the first
 * catalog's entries in order and refreshes them in place, through BookLibraryInfoUpdater, from the
 * same-ID or same-Code entry that BookDirectoryFinder locates in the second catalog, then appends
 * entries only the second catalog has. The tree is merged level by level, and each level re-finds
 * its counterpart by walking the second tree from the root with the IDs collected so far. Resource
 * counts on merged books and on tree nodes handled by a merge level are set to zero, and the later
 * LastModified string is kept. Objects from both inputs are reused and changed in place, not
 * copied.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Model;
using static Utils.LogUtil;

namespace ResourceIO
{
    /// <summary>
    /// 书库目录更新
    /// </summary>
    public class BookLibraryInfoUpdater
    {
        /// <summary>
        /// 目录年级目录更新
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="gradeUpdated"></param>
        public void UpdateGrade(ref Model.Grade grade, Model.Grade gradeUpdated)
        {
            // Null on either side makes the call do nothing, and so does an ID mismatch, so any
            // pair may be passed and only a same-ID pair changes grade; a null grade.ID throws
            // NullReferenceException.
            if (grade != null && gradeUpdated != null)
            {
                if (grade.ID.Equals(gradeUpdated.ID))
                {
                    // Only Name and Category are copied and ID stays. The object is changed in
                    // place, so every list holding this same Grade instance sees the new values.
                    grade.Name = gradeUpdated.Name;
                    grade.Category = gradeUpdated.Category;
                }
            }
        }

        /// <summary>
        /// 目录科目目录更新
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="subjectUpdated"></param>
        public void UpdateSubject(ref Model.Subject subject, Model.Subject subjectUpdated)
        {
            if (subject != null && subjectUpdated != null)
            {
                // Same rule as UpdateGrade: IDs are compared with ordinal, case-sensitive string
                // equality.
                if (subject.ID.Equals(subjectUpdated.ID))
                {
                    // Name is the only field refreshed for a subject.
                    subject.Name = subjectUpdated.Name;
                }
            }
        }

        /// <summary>
        /// 目录册次更新
        /// </summary>
        /// <param name="volumn"></param>
        /// <param name="volUpdated"></param>
        public void UpdateVolumn(ref Model.Volumn volumn, Model.Volumn volUpdated)
        {
            if (volumn != null && volUpdated != null)
            {
                // A mismatched ID leaves volumn untouched without any signal to the caller.
                if (volumn.ID.Equals(volUpdated.ID))
                {
                    volumn.Name = volUpdated.Name;
                }
            }
        }

        /// <summary>
        /// 目录出版社更新
        /// </summary>
        /// <param name="publisher"></param>
        /// <param name="pubUpdated"></param>
        public void UpdatePublisher(ref Model.Publisher publisher, Model.Publisher pubUpdated)
        {
            if (publisher != null && pubUpdated != null)
            {
                if (publisher.ID.Equals(pubUpdated.ID))
                {
                    // Alias is copied even when the incoming one is null or empty, so a blank
                    // alias in the second catalog clears the existing one.
                    publisher.Name = pubUpdated.Name;
                    publisher.Alias = pubUpdated.Alias;
                }
            }
        }

        /// <summary>
        /// 目录书籍更新
        /// </summary>
        /// <param name="book"></param>
        /// <param name="bookUpdated"></param>
        public void UpdateBook(ref Model.BookIndex book, Model.BookIndex bookUpdated)
        {
            // Unlike the other updaters this keys on Code rather than ID; a null book.Code throws
            // NullReferenceException.
            if (book != null && bookUpdated != null)
            {
                // Matching is by Code alone, as in MergeBooks, so a same-code entry with a
                // different Version replaces this book's fields and Version.
                if (book.Code.Equals(bookUpdated.Code))
                {
                    // Code and ResourceCount are not copied here; the merger resets the
                    // count separately.
                    book.Version = bookUpdated.Version;
                    // Every descriptive field is overwritten, null or empty values included, so
                    // the second catalog's entry wins field by field.
                    book.Category = bookUpdated.Category;
                    book.Grade = bookUpdated.Grade;
                    book.Publisher = bookUpdated.Publisher;
                    book.Subject = bookUpdated.Subject;
                    book.TchId = bookUpdated.TchId;
                    book.Thumbnail = bookUpdated.Thumbnail;
                    book.Title = bookUpdated.Title;
                    book.Volumn = bookUpdated.Volumn;
                }
            }
        }

        /// <summary>
        /// 重置目录下资源计数为0
        /// </summary>
        /// <param name="book"></param>
        public void ResetBookResCount(ref Model.BookIndex book)
        {
            // MergeBooks calls this for every book it outputs, whether the book was kept from the
            // first list or appended from the second.
            if (book != null)
            {
                book.ResourceCount = 0;
            }
        }

        /// <summary>
        /// 重置年级目录资源总数为0
        /// </summary>
        /// <param name="grade"></param>
        public void ResetGradeDirResCount(ref Model.BookDirectoryGrade grade)
        {
            // Null is ignored; the three directory reset methods below use the same guard.
            if (grade != null)
            {
                grade.ResCount = 0;
            }
        }

        /// <summary>
        /// 重置科目目录下资源总数为0
        /// </summary>
        /// <param name="subject"></param>
        public void ResetSubjectDirResCount(ref Model.BookDirectorySubject subject)
        {
            if (subject != null)
            {
                subject.ResCount = 0;
            }
        }

        /// <summary>
        /// 重置册次目录下资源总数为0
        /// </summary>
        /// <param name="vol"></param>
        public void ResetVolumnDirResCount(ref Model.BookDirectoryVolumn vol)
        {
            if (vol != null)
            {
                vol.ResCount = 0;
            }
        }

        /// <summary>
        /// 重置出版社目录下资源总数为0
        /// </summary>
        /// <param name="pub"></param>
        public void ResetPublisherResCount(ref Model.BookDirectoryPublisher pub)
        {
            if (pub != null)
            {
                pub.ResCount = 0;
            }
        }
    }

    /// <summary>
    /// Lookups used by the merger. The five flat Get* methods scan a list linearly and return the
    /// first element whose ID (Code for books) equals the key, or null when none does. The four
    /// tree methods walk BookDirectoryGrade nodes from the root and return the child list of the
    /// node they reach, or a new empty list when an argument check fails or a level has no match.
    /// </summary>
    public class BookDirectoryFinder
    {
        /// <summary>
        /// 检索年级目录
        /// </summary>
        /// <param name="gradeId"></param>
        /// <param name="grades"></param>
        /// <returns></returns>
        public Model.Grade GetGrade(string gradeId, List<Model.Grade> grades)
        {
            Model.Grade grade = null;
            // Neither the list nor its elements are checked for null. A null list, or a null entry
            // reached before the match, throws NullReferenceException, which Merge catches.
            foreach (Model.Grade g in grades)
            {
                // String equality here is ordinal and case-sensitive; a null gradeId never
                // matches, so the result is null.
                if (g.ID.Equals(gradeId))
                {
                    grade = g;
                    // Breaking on the first match means that with duplicate IDs the later entries
                    // are never returned.
                    break;
                }
            }
            return grade;
        }

        /// <summary>
        /// 检索科目目录
        /// </summary>
        /// <param name="subjectId"></param>
        /// <param name="subjects"></param>
        /// <returns></returns>
        public Model.Subject GetSubject(string subjectId, List<Model.Subject> subjects)
        {
            Model.Subject subject = null;
            foreach (Model.Subject o in subjects)
            {
                if (o.ID.Equals(subjectId))
                {
                    subject = o;
                    break;
                }
            }
            return subject;
        }

        /// <summary>
        /// 检索册次目录
        /// </summary>
        /// <param name="volId"></param>
        /// <param name="vols"></param>
        /// <returns></returns>
        public Model.Volumn GetVolumn(string volId, List<Model.Volumn> vols)
        {
            Model.Volumn volumn = null;
            foreach (Model.Volumn v in vols)
            {
                if (v.ID.Equals(volId))
                {
                    volumn = v;
                    break;
                }
            }
            return volumn;
        }

        /// <summary>
        /// 检索出版社目录
        /// </summary>
        /// <param name="publisherId"></param>
        /// <param name="publishers"></param>
        /// <returns></returns>
        public Model.Publisher GetPublisher(string publisherId, List<Model.Publisher> publishers)
        {
            Model.Publisher publisher = null;
            foreach (Model.Publisher o in publishers)
            {
                if (o.ID.Equals(publisherId))
                {
                    publisher = o;
                    break;
                }
            }
            return publisher;
        }

        /// <summary>
        /// 检索书籍目录
        /// </summary>
        /// <param name="bookCode"></param>
        /// <param name="books"></param>
        /// <returns></returns>
        public Model.BookIndex GetBookIndex(string bookCode, List<Model.BookIndex> books)
        {
            Model.BookIndex book = null;
            foreach (Model.BookIndex o in books)
            {
                // Books are matched on Code, the same key UpdateBook and MergeBooks use.
                if (o.Code.Equals(bookCode))
                {
                    book = o;
                    break;
                }
            }
            return book;
        }

        /// <summary>
        /// 获得年级节点下科目目录
        /// </summary>
        /// <param name="gradeId"></param>
        /// <param name="gradeDirs"></param>
        /// <returns></returns>
        public List<Model.BookDirectorySubject> GetBookDirectorySubject(string gradeId, List<Model.BookDirectoryGrade> gradeDirs)
        {
            // The empty list, not null, comes back when gradeId is null or empty, gradeDirs is
            // null, or no grade matches; callers read Count == 0 as nothing to merge.
            List<Model.BookDirectorySubject> subjects = new List<BookDirectorySubject>();
            if (!string.IsNullOrEmpty(gradeId) && gradeDirs != null)
            {
                foreach (BookDirectoryGrade gd in gradeDirs)
                {
                    if (gd != null && gd.ID.Equals(gradeId))
                    {
                        // The node's own list instance is returned, not a copy, and it is null if
                        // that grade's Subjects is null.
                        subjects = gd.Subjects;
                        break;
                    }
                }
            }
            return subjects;
        }

        /// <summary>
        /// 获得年级与科目节点下册次目录
        /// </summary>
        /// <param name="gradeId"></param>
        /// <param name="subjectId"></param>
        /// <param name="gradeDirs"></param>
        /// <returns></returns>
        public List<Model.BookDirectoryVolumn> GetBookDirectoryVolumns(string gradeId, string subjectId, List<Model.BookDirectoryGrade> gradeDirs)
        {
            List<Model.BookDirectoryVolumn> vols = new List<BookDirectoryVolumn>();
            // Only gradeId and subjectId are guarded; the result is again the empty list on any
            // failed check or missing level.
            if (!string.IsNullOrEmpty(gradeId) && !string.IsNullOrEmpty(subjectId) && gradeDirs != null)
            {
                List<Model.BookDirectorySubject> subjects = new List<BookDirectorySubject>();
                foreach (BookDirectoryGrade grade in gradeDirs)
                {
                    if (grade != null && grade.ID.Equals(gradeId))
                    {
                        subjects = grade.Subjects;
                        break;
                    }
                }
                // If the matched grade's Subjects is null this loop throws NullReferenceException.
                // An unmatched grade leaves the empty list, so the loop does nothing.
                foreach (BookDirectorySubject subject in subjects)
                {
                    if (subject != null && subject.ID.Equals(subjectId))
                    {
                        // The subject node's own Volumns list is returned, shared with the tree.
                        vols = subject.Volumns;
                        break;
                    }
                }
            }
            return vols;
        }

        /// <summary>
        /// 获得年级,科目,册次节点下出版社
        /// </summary>
        /// <param name="gradeId"></param>
        /// <param name="subjectId"></param>
        /// <param name="volumnId"></param>
        /// <param name="gradeDirs"></param>
        /// <returns></returns>
        public List<Model.BookDirectoryPublisher> GetBookDirectoryPublishers(string gradeId, string subjectId, string volumnId, List<Model.BookDirectoryGrade> gradeDirs)
        {
            List<Model.BookDirectoryPublisher> pubs = new List<BookDirectoryPublisher>();
            // volumnId is not in the guard. A null volumnId matches no volume because
            // string.Equals(null) is false, so the result is the empty list.
            if (!string.IsNullOrEmpty(gradeId) && !string.IsNullOrEmpty(subjectId) && gradeDirs != null)
            {
                List<Model.BookDirectorySubject> subjects = new List<BookDirectorySubject>();
                foreach (BookDirectoryGrade grade in gradeDirs)
                {
                    if (grade != null && grade.ID.Equals(gradeId))
                    {
                        subjects = grade.Subjects;
                        break;
                    }
                }
                List<Model.BookDirectoryVolumn> vols = new List<BookDirectoryVolumn>();
                foreach (BookDirectorySubject subject in subjects)
                {
                    if (subject != null && subject.ID.Equals(subjectId))
                    {
                        vols = subject.Volumns;
                        break;
                    }
                }
                // Each level falls back to an empty list on no match, so a missing grade, subject
                // or volume all end in the same empty result.
                foreach (BookDirectoryVolumn vol in vols)
                {
                    if (vol != null && vol.ID.Equals(volumnId))
                    {
                        pubs = vol.Publishers;
                        break;
                    }
                }
            }
            return pubs;
        }

        /// <summary>
        /// 获得年级,科目,册次,出版社节点下出书籍目录
        /// </summary>
        /// <param name="gradeId"></param>
        /// <param name="subjectId"></param>
        /// <param name="volumnId"></param>
        /// <param name="publisherId"></param>
        /// <param name="gradeDirs"></param>
        /// <returns></returns>
        public List<string> GetBookCodes(string gradeId, string subjectId, string volumnId, string publisherId, List<Model.BookDirectoryGrade> gradeDirs)
        {
            List<string> bookCodes = new List<string>();
            // volumnId and publisherId are not guarded; as above, a null key simply fails to
            // match.
            if (!string.IsNullOrEmpty(gradeId) && !string.IsNullOrEmpty(subjectId) && gradeDirs != null)
            {
                List<Model.BookDirectorySubject> subjects = new List<BookDirectorySubject>();
                foreach (BookDirectoryGrade grade in gradeDirs)
                {
                    if (grade != null && grade.ID.Equals(gradeId))
                    {
                        subjects = grade.Subjects;
                        break;
                    }
                }
                List<Model.BookDirectoryVolumn> vols = new List<BookDirectoryVolumn>();
                foreach (BookDirectorySubject subject in subjects)
                {
                    if (subject != null && subject.ID.Equals(subjectId))
                    {
                        vols = subject.Volumns;
                        break;
                    }
                }
                List<Model.BookDirectoryPublisher> pubs = new List<BookDirectoryPublisher>();
                foreach (BookDirectoryVolumn vol in vols)
                {
                    if (vol != null && vol.ID.Equals(volumnId))
                    {
                        pubs = vol.Publishers;
                        break;
                    }
                }
                foreach (BookDirectoryPublisher pub in pubs)
                {
                    if (pub != null && pub.ID.Equals(publisherId))
                    {
                        // The publisher node's own Books list is returned. MergePublisherDirectory
                        // only reads it, because MergeBookCodeTree builds a new list.
                        bookCodes = pub.Books;
                        break;
                    }
                }
            }
            return bookCodes;
        }
    }

    /// <summary>
    /// Combines two BookLibraryInfo instances. In every part the first argument's entries keep
    /// their order, matching entries from the second refresh them, and unmatched entries from the
    /// second are appended after them.
    /// </summary>
    public class BookLibraryInfoMerger
    {
        /// <summary>
        /// 合并书库目录信息
        /// </summary>
        /// <param name="originBookLibrary"></param>
        /// <param name="bookLibraryBeMerged"></param>
        /// <returns></returns>
        public Model.BookLibraryInfo Merge(Model.BookLibraryInfo originBookLibrary, Model.BookLibraryInfo bookLibraryBeMerged)
        {
            // These three null cases return an input object itself, unmerged, with its
            // LastModified and resource counts as they were, whereas the merged path zeroes
            // counts.
            if (originBookLibrary == null && bookLibraryBeMerged != null) { return bookLibraryBeMerged; }//原始目录log为空,使用合并目录
            if (originBookLibrary == null && bookLibraryBeMerged == null) { return null; } //双空返回空
            if (originBookLibrary != null && bookLibraryBeMerged == null) { return originBookLibrary; }//合并目录log为空,使用原目录
            // Object initializer members are evaluated in the order listed. Each Merge* call has
            // therefore already changed its input objects before a later call, or the date parse,
            // can throw.
            try
            {
                // The result is a new BookLibraryInfo, but its lists hold the same grade, subject,
                // book and tree node objects as the inputs.
                return new BookLibraryInfo()
                {
                    Grades = MergeGrades(originBookLibrary.Grades, bookLibraryBeMerged.Grades),
                    Subjects = MergeSubjects(originBookLibrary.Subjects, bookLibraryBeMerged.Subjects),
                    Volumns = MergeVolumns(originBookLibrary.Volumns, bookLibraryBeMerged.Volumns),
                    Publishers = MergePublishers(originBookLibrary.Publishers, bookLibraryBeMerged.Publishers),
                    Books = MergeBooks(originBookLibrary.Books, bookLibraryBeMerged.Books),
                    BookDirectory = MergeBookDirectory(originBookLibrary.BookDirectory, bookLibraryBeMerged.BookDirectory),
                    LastModified = UplateBookLibLastModifyTime(originBookLibrary.LastModified, bookLibraryBeMerged.LastModified)
                };
            }
            catch (Exception e)
            {
                // Any exception ends up here, for example a null list in either catalog, a null
                // element met during a lookup, or a LastModified string that DateTime.Parse
                // rejects.
                Log.Error(e);
                Log.Error("BookLibraryInfoMerger 合并目录失败,返回原始目录!");
            }
            // The original is returned after a failure. The Merge* calls that ran before it
            // already updated its objects and zeroed their counts in place, so it may not match
            // what was passed in.
            return originBookLibrary; //合并失败返回原始目录
        }

        /// <summary>
        /// 合并后更新目录时间
        /// 使用新的时间覆盖之前的时间
        /// </summary>
        /// <param name="originDateTimeStr"></param>
        /// <param name="updateDateTimeStr"></param>
        /// <returns></returns>
        public String UplateBookLibLastModifyTime(String originDateTimeStr, String updateDateTimeStr)
        {
            String modifyDateTimeStr = DateTime.Now.ToString();
            // DateTime.Parse uses the current culture. It throws FormatException for an unreadable
            // string and ArgumentNullException for null, and when called from Merge either one
            // makes the whole merge fall back to the original catalog.
            DateTime originDatetime = DateTime.Parse(originDateTimeStr);
            DateTime updatedDateTime = DateTime.Parse(updateDateTimeStr);
            // A result above 0 means the origin instant is later, so the origin string is kept.
            // When the instants are equal or the update is later, the update string wins.
            if (DateTime.Compare(originDatetime, updatedDateTime) > 0)
            {
                modifyDateTimeStr = originDateTimeStr;
            }
            else
            {
                modifyDateTimeStr = updateDateTimeStr;
            }
            // One of the two input strings is returned unchanged, so the result keeps the format
            // it came in, not a reformatted date.
            return modifyDateTimeStr;
        }

        /// <summary>
        /// 合并年级目录信息
        /// </summary>
        /// <param name="grades"></param>
        /// <param name="gradesBeMerged"></param>
        /// <returns></returns>
        public List<Model.Grade> MergeGrades(List<Model.Grade> grades, List<Model.Grade> gradesBeMerged)
        {
            // Result order is the first list's non-null grades in their order, then the second
            // list's grades whose ID did not occur in the first. Example: grades [A, B] and
            // gradesBeMerged [B2 with ID B, C] give [A, B with B2's Name and Category, C].
            List<Model.Grade> mergedGrades = new List<Grade>();
            List<string> gradeIds = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            BookLibraryInfoUpdater updater = new BookLibraryInfoUpdater();
            // Both lists must be non-null; a null one throws here or inside GetGrade.
            for (int i = 0, count = grades.Count; i < count; i++)
            {

                Grade grade = grades[i];
                // Null entries are dropped from the result.
                if (grade != null)
                {
                    // GetGrade scans the whole second list for each first-list grade, so the cost
                    // grows with the product of the two list sizes.
                    Grade updatedGrade = bdFinder.GetGrade(grade.ID, gradesBeMerged);
                    if (updatedGrade != null)
                    {
                        // The grade object itself is updated, so the change also shows in
                        // originBookLibrary.Grades.
                        updater.UpdateGrade(ref grade, updatedGrade);
                    }
                    mergedGrades.Add(grade);
                    // Duplicate IDs within the first list are all kept, and each is updated from
                    // the same first match in the second list.
                    gradeIds.Add(grade.ID);
                }
            }

            // gradeIds is not extended in this loop, so second-list grades sharing a new ID are
            // all appended. Example: grades [A] and gradesBeMerged [C, C2 with ID C] give [A, C,
            // C2].
            foreach (Grade g in gradesBeMerged)
            {
                if (g != null)
                {
                    if (!gradeIds.Contains(g.ID))
                    {
                        mergedGrades.Add(g);
                    }
                }
            }

            return mergedGrades;
        }

        /// <summary>
        /// 合并科目目录信息
        /// </summary>
        /// <param name="subjects"></param>
        /// <param name="subjectsBeMerged"></param>
        /// <returns></returns>
        public List<Model.Subject> MergeSubjects(List<Model.Subject> subjects, List<Model.Subject> subjectsBeMerged)
        {
            // Same scheme and ordering as MergeGrades, applied to subjects by ID.
            List<Model.Subject> mergedSubjects = new List<Subject>();
            List<string> subjectIds = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            BookLibraryInfoUpdater updater = new BookLibraryInfoUpdater();
            for (int i = 0, count = subjects.Count; i < count; i++)
            {

                Subject subject = subjects[i];
                if (subject != null)
                {
                    Subject updatedSubject = bdFinder.GetSubject(subject.ID, subjectsBeMerged);
                    if (updatedSubject != null)
                    {
                        updater.UpdateSubject(ref subject, updatedSubject);
                    }
                    mergedSubjects.Add(subject);
                    subjectIds.Add(subject.ID);
                }
            }
            foreach (Subject s in subjectsBeMerged)
            {
                if (s != null)
                {
                    if (!subjectIds.Contains(s.ID))
                    {
                        mergedSubjects.Add(s);
                    }
                }
            }

            return mergedSubjects;
        }

        /// <summary>
        /// 合并册次目录信息
        /// </summary>
        /// <param name="volumns"></param>
        /// <param name="volumnsBeMerged"></param>
        /// <returns></returns>
        public List<Model.Volumn> MergeVolumns(List<Model.Volumn> volumns, List<Model.Volumn> volumnsBeMerged)
        {
            // Same scheme as MergeGrades for volumes; only Name is taken from a matching entry.
            List<Model.Volumn> mergedVolumns = new List<Volumn>();
            List<string> volumnIds = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            BookLibraryInfoUpdater updater = new BookLibraryInfoUpdater();
            for (int i = 0, count = volumns.Count; i < count; i++)
            {

                Volumn volumn = volumns[i];
                if (volumn != null)
                {
                    Volumn updatedVolumn = bdFinder.GetVolumn(volumn.ID, volumnsBeMerged);
                    if (updatedVolumn != null)
                    {
                        updater.UpdateVolumn(ref volumn, updatedVolumn);
                    }
                    mergedVolumns.Add(volumn);
                    volumnIds.Add(volumn.ID);
                }
            }
            foreach (Volumn v in volumnsBeMerged)
            {
                if (v != null)
                {
                    if (!volumnIds.Contains(v.ID))
                    {
                        mergedVolumns.Add(v);
                    }
                }
            }

            return mergedVolumns;
        }

        /// <summary>
        /// 合并出版社目录信息
        /// </summary>
        /// <param name="publishers"></param>
        /// <param name="publishersBeMerged"></param>
        /// <returns></returns>
        public List<Model.Publisher> MergePublishers(List<Model.Publisher> publishers, List<Model.Publisher> publishersBeMerged)
        {
            // Same scheme as MergeGrades for publishers by ID.
            List<Model.Publisher> mergedPublishers = new List<Publisher>();
            List<string> publisherIds = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            BookLibraryInfoUpdater updater = new BookLibraryInfoUpdater();
            for (int i = 0, count = publishers.Count; i < count; i++)
            {

                Publisher publisher = publishers[i];
                if (publisher != null)
                {
                    Publisher updatedPublisher = bdFinder.GetPublisher(publisher.ID, publishersBeMerged);
                    if (updatedPublisher != null)
                    {
                        // Name and Alias come from the second list's publisher.
                        updater.UpdatePublisher(ref publisher, updatedPublisher);
                    }
                    mergedPublishers.Add(publisher);
                    publisherIds.Add(publisher.ID);
                }
            }
            foreach (Publisher p in publishersBeMerged)
            {
                if (p != null)
                {
                    if (!publisherIds.Contains(p.ID))
                    {
                        mergedPublishers.Add(p);
                    }
                }
            }

            return mergedPublishers;
        }

        /// <summary>
        /// 合并书籍目录信息
        /// </summary>
        /// <param name="books"></param>
        /// <param name="booksBeMerged"></param>
        /// <returns></returns>
        public List<Model.BookIndex> MergeBooks(List<Model.BookIndex> books, List<Model.BookIndex> booksBeMerged)
        {
            // Follows MergeGrades but keys on Code, and every book in the result gets
            // ResourceCount 0, appended ones included.
            List<Model.BookIndex> mergedBooks = new List<BookIndex>();
            List<string> bookCodes = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            BookLibraryInfoUpdater updater = new BookLibraryInfoUpdater();
            for (int i = 0, count = books.Count; i < count; i++)
            {

                BookIndex book = books[i];
                if (book != null)
                {
                    // A matched book keeps its position from the first list even when the second
                    // list's entry differs in every other field.
                    BookIndex updatedBook = bdFinder.GetBookIndex(book.Code, booksBeMerged);
                    if (updatedBook != null)
                    {
                        updater.UpdateBook(ref book, updatedBook);
                    }
                    // The reset runs whether or not a match was found, so no count from either
                    // catalog survives the merge.
                    updater.ResetBookResCount(ref book);
                    mergedBooks.Add(book);
                    bookCodes.Add(book.Code);
                }
            }
            for (int i = 0, count = booksBeMerged.Count; i < count; i++)
            {

                BookIndex updatedBook = booksBeMerged[i];
                if (updatedBook != null)
                {
                    // bookCodes is not extended here, so new books sharing a code in the second
                    // list are all appended.
                    if (!bookCodes.Contains(updatedBook.Code))
                    {
                        updater.ResetBookResCount(ref updatedBook);
                        mergedBooks.Add(updatedBook);
                    }
                }
            }
            return mergedBooks;
        }

        /// <summary>
        /// 合并书籍树目录信息
        /// 按字典节点合并
        /// </summary>
        /// <param name="bookDirGrades"></param>
        /// <param name="bookDirGradesMerged"></param>
        /// <returns></returns>
        public List<Model.BookDirectoryGrade> MergeBookDirectory(List<Model.BookDirectoryGrade> bookDirGrades, List<Model.BookDirectoryGrade> bookDirGradesMerged)
        {
            // Merges the tree one level at a time: grades by ID here, then subjects, volumes and
            // publishers in the methods below, and book code lists last. A level keeps first-tree
            // nodes in order, descends only where the second tree has a non-empty child list under
            // the same path, and appends second-tree nodes whose ID is new at that level.
            List<Model.BookDirectoryGrade> merdedGrades = new List<BookDirectoryGrade>();
            List<string> merdedGradeIds = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            foreach (BookDirectoryGrade gradeDir in bookDirGrades)
            {
                if (gradeDir != null)
                {
                    List<BookDirectorySubject> mergedSubjects = bdFinder.GetBookDirectorySubject(gradeDir.ID, bookDirGradesMerged);  //自身在遍历时不断变化不能保证安全要重新取数据
                    if (mergedSubjects != null && mergedSubjects.Count > 0) //判断不为空,为空证明合并目录里没有数据,不需要更新
                    {
                        // The grade's Subjects is replaced by a new list. If gradeDir.Subjects is
                        // null, MergeSubjectDirectory throws and Merge falls back to the original.
                        gradeDir.Subjects = MergeSubjectDirectory(gradeDir.Subjects, mergedSubjects, bookDirGradesMerged, gradeDir.ID);
                    }
                    // Every first-tree grade is zeroed, matched or not. Deeper nodes are zeroed
                    // only where a lower merge level runs, so children of a grade with no
                    // counterpart keep their old ResCount.
                    gradeDir.ResCount = 0;
                    merdedGrades.Add(gradeDir);
                    merdedGradeIds.Add(gradeDir.ID);
                }
            }
            foreach (BookDirectoryGrade gradeDirMerged in bookDirGradesMerged)
            {
                if (gradeDirMerged != null)
                {
                    if (!merdedGradeIds.Contains(gradeDirMerged.ID))
                    {
                        // A grade taken whole from the second tree is zeroed at this level only;
                        // its subjects, volumes and publishers keep their ResCount.
                        gradeDirMerged.ResCount = 0;
                        merdedGrades.Add(gradeDirMerged);
                    }
                }
            }
            return merdedGrades;
        }

        /// <summary>
        /// 科目节点合并
        /// </summary>
        /// <param name="subjectDir"></param>
        /// <param name="subjectDirUpdated"></param>
        /// <param name="bookDirGradesMerged"></param>
        /// <param name="gradeId"></param>
        /// <returns></returns>
        public List<Model.BookDirectorySubject> MergeSubjectDirectory(List<Model.BookDirectorySubject> subjectDir, List<Model.BookDirectorySubject> subjectDirUpdated, List<Model.BookDirectoryGrade> bookDirGradesMerged, string gradeId)
        {
            // subjectDirUpdated is the second tree's subject list under gradeId and is used only
            // for appending. The volume lookup walks bookDirGradesMerged again from the root using
            // gradeId and the subject ID.
            List<Model.BookDirectorySubject> mergedSubject = new List<BookDirectorySubject>();
            List<string> merdedSubjectIds = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            foreach (BookDirectorySubject subDir in subjectDir)
            {
                if (subDir != null)
                {
                    // Each lookup re-walks the grade and subject levels from the root, so the path
                    // IDs passed down must equal the second tree's IDs exactly.
                    List<BookDirectoryVolumn> mergedVolumns = bdFinder.GetBookDirectoryVolumns(gradeId, subDir.ID, bookDirGradesMerged);
                    if (mergedVolumns != null && mergedVolumns.Count > 0) //判断不为空,为空证明合并目录里没有数据,不需要更新
                    {
                        // subDir.Volumns is replaced by the merged list; a null subDir.Volumns
                        // throws inside MergeVolumnDirectory.
                        subDir.Volumns = MergeVolumnDirectory(subDir.Volumns, mergedVolumns, bookDirGradesMerged, gradeId, subDir.ID);
                    }
                    subDir.ResCount = 0;
                    mergedSubject.Add(subDir);
                    merdedSubjectIds.Add(subDir.ID);
                }
            }
            foreach (BookDirectorySubject subDirMerged in subjectDirUpdated)
            {
                if (subDirMerged != null)
                {
                    // merdedSubjectIds is filled only from the first list, so second-list subjects
                    // sharing a new ID are all appended.
                    if (!merdedSubjectIds.Contains(subDirMerged.ID))
                    {
                        subDirMerged.ResCount = 0;
                        mergedSubject.Add(subDirMerged);
                    }
                }
            }
            return mergedSubject;
        }

        /// <summary>
        /// 册次节点合并
        /// </summary>
        /// <param name="volDirs"></param>
        /// <param name="volDirsUpdated"></param>
        /// <param name="bookDirGradesMerged"></param>
        /// <param name="gradeId"></param>
        /// <param name="subjectId"></param>
        /// <returns></returns>
        public List<Model.BookDirectoryVolumn> MergeVolumnDirectory(List<Model.BookDirectoryVolumn> volDirs, List<Model.BookDirectoryVolumn> volDirsUpdated, List<Model.BookDirectoryGrade> bookDirGradesMerged, string gradeId, string subjectId)
        {
            // Same shape one level down, with the path now gradeId and subjectId; publishers under
            // a volume found in both trees go to MergePublisherDirectory.
            List<Model.BookDirectoryVolumn> mergedVols = new List<BookDirectoryVolumn>();
            List<string> merdedVolIds = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            foreach (BookDirectoryVolumn volDir in volDirs)
            {
                if (volDir != null)
                {
                    // GetBookDirectoryPublishers descends grade, subject and volume again from the
                    // root of the second tree.
                    List<BookDirectoryPublisher> mergedPublishers = bdFinder.GetBookDirectoryPublishers(gradeId, subjectId, volDir.ID, bookDirGradesMerged);
                    if (mergedPublishers != null && mergedPublishers.Count > 0) //判断不为空,为空证明合并目录里没有数据,不需要更新
                    {
                        volDir.Publishers = MergePublisherDirectory(volDir.Publishers, mergedPublishers, bookDirGradesMerged, gradeId, subjectId, volDir.ID);
                    }
                    volDir.ResCount = 0;
                    mergedVols.Add(volDir);
                    merdedVolIds.Add(volDir.ID);
                }
            }
            foreach (BookDirectoryVolumn volDirMerged in volDirsUpdated)
            {
                if (volDirMerged != null)
                {
                    if (!merdedVolIds.Contains(volDirMerged.ID))
                    {
                        // An appended volume is zeroed at this level only; its publishers keep
                        // their counts.
                        volDirMerged.ResCount = 0;
                        mergedVols.Add(volDirMerged);
                    }
                }
            }
            return mergedVols;
        }

        /// <summary>
        /// 出版社节点合并
        /// </summary>
        /// <param name="pubDirs"></param>
        /// <param name="pubDirsUpdated"></param>
        /// <param name="bookDirGradesMerged"></param>
        /// <param name="gradeId"></param>
        /// <param name="subjectId"></param>
        /// <param name="volumnId"></param>
        /// <returns></returns>
        public List<Model.BookDirectoryPublisher> MergePublisherDirectory(List<Model.BookDirectoryPublisher> pubDirs, List<Model.BookDirectoryPublisher> pubDirsUpdated, List<Model.BookDirectoryGrade> bookDirGradesMerged, string gradeId, string subjectId, string volumnId)
        {
            // Lowest tree level. A publisher found in both trees gets a merged list of book codes,
            // and a new publisher is appended with its Books list unchanged.
            List<Model.BookDirectoryPublisher> merdedPubs = new List<BookDirectoryPublisher>();
            List<string> merdedPubIds = new List<string>();
            BookDirectoryFinder bdFinder = new BookDirectoryFinder();
            foreach (BookDirectoryPublisher pubDir in pubDirs)
            {
                if (pubDir != null)
                {
                    // The codes are looked up by the full path of grade, subject, volume and
                    // publisher in the second tree.
                    List<string> mergedBookCodes = bdFinder.GetBookCodes(gradeId, subjectId, volumnId, pubDir.ID, bookDirGradesMerged);
                    if (mergedBookCodes != null && mergedBookCodes.Count > 0) //判断不为空,为空证明合并目录里没有数据,不需要更新
                    {
                        // pubDir.Books is replaced by a new list built by MergeBookCodeTree,
                        // shared with neither tree; a null pubDir.Books throws there.
                        pubDir.Books = MergeBookCodeTree(pubDir.Books, mergedBookCodes);
                    }
                    pubDir.ResCount = 0;
                    merdedPubs.Add(pubDir);
                    merdedPubIds.Add(pubDir.ID);
                }
            }
            foreach (BookDirectoryPublisher pubDirMerged in pubDirsUpdated)
            {
                if (pubDirMerged != null)
                {
                    if (!merdedPubIds.Contains(pubDirMerged.ID))
                    {
                        pubDirMerged.ResCount = 0;
                        merdedPubs.Add(pubDirMerged);
                    }
                }
            }
            return merdedPubs;
        }

        /// <summary>
        /// 合并书籍列表
        /// </summary>
        /// <param name="bookCodes"></param>
        /// <param name="bookCodesUpdated"></param>
        /// <returns></returns>
        public List<string> MergeBookCodeTree(List<string> bookCodes, List<string> bookCodesUpdated)
        {
            // Null or empty codes are dropped from both lists. First-list codes are copied with no
            // duplicate check, while each second-list code is added only if not already present,
            // counting codes added earlier in this loop. Example: [x, empty, x] and [x, y, y] give
            // [x, x, y].
            List<string> merdedBookCodes = new List<string>();
            foreach (string code in bookCodes)
            {
                if (!string.IsNullOrEmpty(code))
                {
                    merdedBookCodes.Add(code);
                }
            }
            foreach (string code in bookCodesUpdated)
            {
                if (!string.IsNullOrEmpty(code))
                {
                    // Contains is a linear scan, so this loop is quadratic in the number of codes.
                    if (!merdedBookCodes.Contains(code))
                    {
                        merdedBookCodes.Add(code);
                    }
                }
            }
            return merdedBookCodes;
        }
    }
}
