/*
 * Two reassignable static labels for success and failure outcomes.
 */
namespace EBookLib
{
    public static class TrackResult
    {
        public static string Success = "成功";

        public static string Failed = "失败";
    }
}
