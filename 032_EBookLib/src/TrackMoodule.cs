/*
 * Two reassignable static labels naming the bookshelf and e-book programs.
 */
namespace EBookLib
{
    public static class TrackMoodule
    {
        public static string Bookself = "书架主程序";

        public static string EBookApp = "电子书主程序";
    }
}
