/*
 * Holds event data for search and course selection. One type carries the
 * IMEHandWriting.RecognizeLanguage value chosen for search, and another carries a CatalogInfo.
 * CatalogInfo groups a grade, subject, volumn, book and unit, which can be replaced freely after
 * construction.
 */
using System;
using System.Linq;using System.Text;
using System.Windows;

namespace NewResourceThumbnail
{
    /// <summary>
    /// 搜索语言改变事件参数
    /// </summary>
    public class SearchLanguageChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="recognizeLanguage">识别语言类型，English,Mandarin</param>
        public SearchLanguageChangedEventArgs(IMEHandWriting.RecognizeLanguage recognizeLanguage)
        {
            // The value is fixed after construction because the setter is private.
            RecognizeLanguage = recognizeLanguage;
        }

        /// <summary>
        /// 识别语言类型
        /// </summary>
        public IMEHandWriting.RecognizeLanguage RecognizeLanguage { get; private set; }
    }

    /// <summary>
    /// 课程中课目改变
    /// </summary>
    public class CourseCatalogChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 课程目录信息
        /// </summary>
        public CatalogInfo CatalogInfo { get; set; }
    }

    /// <summary>
    /// 课程目录信息。年级、科目、版本。
    /// </summary>
    public sealed class CatalogInfo
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public CatalogInfo()
        {
            // Grade, Subject and Volumn start as objects with empty IDs rather than null, so
            // readers can check ID without a null test, while BookInfo and Unit stay null.
            this.Grade = new Model.Grade { ID = string.Empty };
            this.Subject = new Model.Subject { ID = string.Empty };
            this.Volumn = new Model.Volumn { ID = string.Empty };
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="grade">年级</param>
        /// <param name="subject">科目</param>
        /// <param name="volumn">版本</param>
        /// <param name="bookInfo">教材</param>
        /// <param name="unit">课目</param>
        public CatalogInfo(Model.Grade grade, Model.Subject subject, Model.Volumn volumn, Model.BookIndex bookInfo, Model.Unit unit)
        {
            // Stores the given references as they are, nulls included, with none of the empty-ID
            // defaults that the parameterless constructor sets.
            this.Grade = grade;
            this.Subject = subject;
            this.Volumn = volumn;
            this.BookInfo = bookInfo;
            this.Unit = unit;
        }

        public Model.Grade Grade { get; set; }
        public Model.Subject Subject { get; set; }
        public Model.Volumn Volumn { get; set; }

        public Model.BookIndex BookInfo { get; set; }

        public Model.Unit Unit { get; set; }
    }
}
