/*
 * A table of relative service paths, each a read-only static property that returns a fixed string
 * with no leading or trailing slash. Some names give the same path: four return resource/metadata
 * and two return resource. Every value is its own literal and none is built from another, so
 * editing one path never changes the others.
 */
namespace GatewayProxy.Interface
{
    public static class ResourceView
    {
        public static string BOOKINFO_RESOURCEVIEW { get { return "books/units"; } }

        /// <summary>
        /// Shares the security prefix with USER_LOGIN_RESOURCEVIEW, which is written out on its
        /// own.
        /// </summary>
        public static string NONCE_RESOURCEVIEW { get { return "security/code"; } }

        /// <summary>
        /// The items and count views share the resource prefix and differ only in the last segment.
        /// </summary>
        public static string PRESET_ITEMS_RESOURCEVIEW { get { return "resource/metadata"; } }
        public static string PRESET_COUNT_RESOURCEVIEW { get { return "resource/count"; } }

        /// <summary>
        /// Same string as RESOURCE_ALLBOOKS_INDEX.
        /// </summary>
        public static string REGIONPRESET_ITEMS_RESOURCEVIEW { get { return "resource"; } }

        public static string USERAUDIT_RESOURCEVIEW { get { return "useraudits"; } }

        /// <summary>
        /// UMP3.0与资源中心通信 获取目录树
        /// </summary>
        public static string RESOURCE_DIRECTORY_RESOURCEVIEW { get { return "tree"; } }

        /// <summary>
        /// UMP3.0与资源中心通信 获取分类
        /// </summary>
        public static string RESOURCE_CATEGORY_RESOURCEVIEW { get { return "category"; } }

        /// <summary>
        /// UMP3.0与资源中心通信 获取所有书籍
        /// </summary>
        public static string RESOURCE_ALLBOOKS_INDEX { get { return "resource"; } }

        /// <summary>
        /// Same string as PRESET_ITEMS_RESOURCEVIEW, RESOURCE_THUMBNAIL_RESOURCEVIEW and
        /// THUMBNAIL_INFO_VIEW.
        /// </summary>
        public static string RESOURCE_DOWNLOAD_RESOURCEVIEW { get { return "resource/metadata"; } }

        public static string RESOURCE_THUMBNAIL_RESOURCEVIEW { get { return "resource/metadata"; } }

        public static string PUBLISHER_RESOURCEVIEW { get { return "publishers"; } }

        /// <summary>
        /// 资源审核变化记录
        /// </summary>
        public static string RESOURCE_AUDIT_LOG_RESOURCEVIEW { get { return "resourceauditlogs"; } }

        /// <summary>
        /// 资源审核
        /// </summary>
        public static string RESOURCE_AUDIT_RESOURCEVIEW { get { return "auditresources"; } }

        public static string BOOK_RESOURCE_COUNT_VIEW { get { return "booksresourcecounts"; } }

        /// <summary>
        /// Named like BOOK_RESOURCE_COUNT_VIEW but a different path, so the two can't be swapped.
        /// </summary>
        public static string BOOK_COURSE_RESOURCE_COUNT_VIEW { get { return "bookcourserescounts";} }

        public static string THUMBNAIL_INFO_VIEW { get { return "resource/metadata"; } }

        public static string RESOURCE_YUN { get { return "api"; } }

        public static string USER_LOGIN_RESOURCEVIEW { get { return "security/login"; } }

        public static string USER_RESOURCEVIEW { get { return "users"; } }

        /// <summary>
        /// Both this and the password path nest under the users segment of USER_RESOURCEVIEW, but
        /// each repeats it as a literal.
        /// </summary>
        public static string USER_EXIST_RESOURCEVIEW { get { return "users/exist"; } }

        public static string USER_PASSWORD_RESOURCEVIEW { get { return "users/password"; } }
    }
}
