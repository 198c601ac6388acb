/*
 * Defines event data carrying a dragged ListView item, and a helper that turns a book and unit
 * into a CatalogInfo and raises CourseCatalogChanged with it.
 */
using System;
using System.Windows;
using Model;

namespace NewResourceThumbnail
{
    public class ListViewDragDropEventArgs : System.EventArgs
    {
        public System.Windows.Controls.ListViewItem DragedListViewItem
        {
            get;
            set;
        }
    }

    public class EbookCourseCatalogSynch
    {
        /// <summary>
        /// A public delegate field rather than an event; it is passed by ref to
        /// EventArgExtensions.Raise.
        /// </summary>
        public EventHandler<CourseCatalogChangedEventArgs> CourseCatalogChanged;
        public void SetCourseCatalog(Book bookInfo, Unit unit)
        {
            CourseCatalogChangedEventArgs eventArgs = new CourseCatalogChangedEventArgs();
            CatalogInfo catlogInfo = new CatalogInfo();
            Grade grade = null;
            Subject subject = null;
            Volumn volumn = null;
            BookIndex bookIndex = null;
            // Without a book every level falls back to the shared whole or empty placeholders from
            // DataAccess; with a book, grade, subject and volume are looked up by the book's index
            // code.
            if (bookInfo == null)
            {
                grade = DataAccess.Instance.WholeGrade;
                subject = DataAccess.Instance.WholeSubject;
                volumn = DataAccess.Instance.WholeVolumn;
                bookIndex = DataAccess.Instance.EmptyBookIndex;
            }
            else
            {
                grade = DataAccess.Instance.GetGradeByBookCode(bookInfo.IndexInfo.Code);
                subject = DataAccess.Instance.GetSubjectByBookCode(bookInfo.IndexInfo.Code);
                volumn = DataAccess.Instance.GetVolumnByBookCode(bookInfo.IndexInfo.Code);
                bookIndex = bookInfo.IndexInfo;
            }

            catlogInfo.Grade = grade;
            catlogInfo.Subject = subject;
            catlogInfo.Volumn = volumn;
            catlogInfo.BookInfo = bookIndex;
            // A null unit is replaced by the EmptyUnit placeholder.
            catlogInfo.Unit = (unit == null) ? DataAccess.Instance.EmptyUnit : unit;

            if (unit != null)
            {
                catlogInfo.Unit = unit;
            }

            eventArgs.CatalogInfo = catlogInfo;

            EventArgExtensions.Raise(eventArgs, this, ref CourseCatalogChanged);

        }

    }
}
