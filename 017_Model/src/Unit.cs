/*
 * Defines the book hierarchy below Book. A Unit owns Courses and its own Pages, while a Course
 * carries only names and page codes, with no pages of its own. Book.ReloadPage flattens every
 * unit's Pages into the book's page list, and each BookPage's Code names its folder and files
 * under the book path. The ResCount values exist only at runtime and are skipped by XML and JSON.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
namespace Model
{
    [Serializable()]
    public class Unit
    {
        /// <summary>
        /// All strings start empty and both lists start empty, so Book's page walk can iterate
        /// without null checks.
        /// </summary>
        public Unit()
        {
            this.Courses = new List<Course>();
            this.Pages = new List<BookPage>();
            this.Code = System.String.Empty;
            this.UnitCode = System.String.Empty;
            this.Name = System.String.Empty;
            this.Hide = false;
            this.PageCode = System.String.Empty;
            this.PageCodeEnd = System.String.Empty;
        }
        public string Code { get; set; }
        /// <summary>
        /// Not written to XML, so after XML loading it is empty unless set in code.
        /// </summary>
        [XmlIgnore]
        public string UnitCode { get; set; }
        public string Name { get; set; }
        public bool Hide { get; set; }
        /// <summary>
        /// 课文
        /// </summary>
        public List<Course> Courses { get; set; }
        /// <summary>
        /// 目录页
        /// </summary>
        public List<BookPage> Pages { get; set; }

        public String PageCode { get; set; }
        public String PageCodeEnd { get; set; }
        /// <summary>
        /// 此单元资源总数量
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public int ResCount { get; set; }
    }

    /// <summary>
    /// 课文
    /// </summary>
    [Serializable()]
    public class Course
    {
        /// <summary>
        /// ImageIndex is not initialised and stays null until set.
        /// </summary>
        public Course()
        {
            this.Code = System.String.Empty;
            this.Name = System.String.Empty;
            this.PageCode = System.String.Empty;
            this.PageCodeEnd = System.String.Empty;
        }
        public string Code { get; set; }
        public string Name { get; set; }
        public string PageCode { get; set; }
        public string ImageIndex { get; set; }
        public string PageCodeEnd { get; set; }
        /// <summary>
        /// 资源总数量
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public int ResCount { get; set; }
    }

    [Serializable()]
    public class BookPage
    {
        public BookPage()
        {
            this.Code = System.String.Empty;
            this.Name = System.String.Empty;
        }
        /// <summary>
        /// 页的编码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 页的名字 
        /// </summary>
        public string Name { get; set; }
    }
}
