/*
 * A serializable tree of book directory nodes: grade, then subject, then volume, then publisher,
 * then book ID strings. Each level extends BookDirectory and owns a list of the next level. Each
 * child list is created empty when its node is built, but its setter accepts any list, including
 * null. XmlSerializer can round-trip the tree through the public ID and list properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Model
{
    [Serializable]
    public class BookDirectory
    {
        public BookDirectory()
        {
            // ID starts as an empty string, not null. Every derived node runs this base
            // constructor, so each level has a non-null ID until a caller assigns one.
            ID = String.Empty;
        }

        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }

        // 统计
        private int resCount;
        /// <summary>
        /// Because of [XmlIgnore], XmlSerializer neither writes nor reads this count. A
        /// deserialized node therefore reads 0 until code sets it.
        /// </summary>
        [XmlIgnore]
        public int ResCount
        {
            get { return resCount; }
            set { resCount = value; } 
        }
    }

    [Serializable]
    public class BookDirectoryGrade : BookDirectory
   {
        /// <summary>
        /// 子节点
        /// </summary>
        public List<BookDirectorySubject> Subjects
        {
            get { return subjects; }
            set { subjects = value; }
        }
        private List<BookDirectorySubject> subjects = new List<BookDirectorySubject>();
    }

    [Serializable]
    public class BookDirectorySubject : BookDirectory
    {
        /// <summary>
        /// 子节点
        /// </summary>
        public List<BookDirectoryVolumn> Volumns
        {
            get { return volumns; }
            set { volumns = value; }
        }
        private List<BookDirectoryVolumn> volumns = new List<BookDirectoryVolumn>();
    }


    [Serializable]
    public class BookDirectoryVolumn : BookDirectory
    {
        /// <summary>
        /// 子节点
        /// </summary>
        public List<BookDirectoryPublisher> Publishers
        {
            get { return publishers; }
            set { publishers = value; }
        }
        private List<BookDirectoryPublisher> publishers = new List<BookDirectoryPublisher>();

    }

    [Serializable]
    public class BookDirectoryPublisher : BookDirectory
    {
        /// <summary>
        /// 子节点
        /// </summary>
        public List<String> Books
        {
            get { return books; }
            set { books = value; }
        }

        private List<String> books = new List<string>();
    }

    
}
