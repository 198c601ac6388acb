/*
 * Declares the catalog operations: look up by code or grade and volume, list, delete, and import a
 * book or resource zip.
 */
using System.Collections.Generic;
using Model;

namespace DiyEBook
{
    public interface IDiyEBookManager
    {
        Book GetEBook(string bookCode);
        IList<Book> GetEBooks(string gradeName, string volumn);
        IList<Book> GetAllEBooks();
        void Del(string bookCode);
        void Import(Book book);
        void Import(string bookzip);
    }
}
