using System.Windows;

namespace EBook
{
    /// <summary>
    /// The program's start: opens the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
