/*
 * Holds the book library catalogue: filter lists of grades, subjects, volumes and publishers, the
 * list of book indexes, a directory tree and a last-modified stamp. The filter entries carry
 * per-item resource counts, which ResetResStatistics sets back to zero.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Windows;
using Utils;
using Logger;


namespace Model
{
    [Serializable]
    public class BookLibraryInfo
    {
        public BookLibraryInfo()
        {
            // LastModified is stored as text in the current culture's default DateTime format, so
            // its layout depends on the machine's regional settings.
            LastModified = DateTime.Now.ToString();
            Grades = new List<Grade>();
            Subjects = new List<Subject>();
            Volumns = new List<Volumn>();
            Publishers = new List<Publisher>();
            Books = new List<BookIndex>();
            BookDirectory = new List<BookDirectoryGrade>();
        }

        #region Methods

        /// <summary>
        /// 重置所有资源统计
        /// </summary>
        public void ResetResStatistics()
        {
            // Only the four filter lists are touched; Books and BookDirectory are left as they
            // are. Each list must be non-null, because foreach over a null list throws.
            foreach (Grade g in Grades)
            {
                g.ResCount = 0;
            }

            foreach (Subject s in Subjects)
            {
                s.ResCount = 0;
            }

            foreach (Volumn v in Volumns)
            {
                v.ResCount = 0;
            }

            foreach (Publisher p in Publishers)
            {
                p.ResCount = 0;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// 最后一次修改的时间
        /// </summary>
        public string LastModified { get; set; }
        /// <summary>
        /// 年级
        /// </summary>
        public List<Grade> Grades { get; set; }
        /// <summary>
        /// 科目
        /// </summary>
        public List<Subject> Subjects { get; set; }
        /// <summary>
        /// 学段
        /// </summary>
        public List<Volumn> Volumns { get; set; }
        /// <summary>
        /// 出版社
        /// </summary>
        public List<Publisher> Publishers { get; set; }
        /// <summary>
        /// 教材
        /// </summary>
        public  List<BookIndex> Books { get; set; }
        /// <summary>
        /// 目录
        /// </summary>
        public List<BookDirectoryGrade> BookDirectory { get; set; }
        #endregion
    }

    [Serializable]
    public class Grade
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// ResCount is not written to XML, so a deserialized Grade always starts with a count of 0.
        /// </summary>
        [XmlIgnore()]
        public int ResCount { get; set; }
    }
}
