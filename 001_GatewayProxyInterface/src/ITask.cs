namespace GatewayProxy.Interface
{
    /// <summary>
    /// The codes run from 16 to 31 with no gaps. The default value 0, as held by an unset
    /// errorCode, matches no member. Renumbering changes the meaning of any code already stored or
    /// compared as a number.
    /// </summary>
    public enum TaskErrorCode
    {
        Start_Ok = 16,
        Start_Error = 17,
        Suspend = 18,
        Cancel = 19,
        TimeOut = 20,
        IO_Error = 21,
        Net_Error = 22,
        SerializeObject_Error = 23,
        Thread_Abort_Error = 24,
        /// <summary>
        /// Success (25) sits between the other codes, so test for it by equality, not by a numeric
        /// range.
        /// </summary>
        Success = 25,
        /// <summary>
        /// Within the Pretreatment block (26–31), only Pretreatment_Ok (26) is not an error.
        /// </summary>
        Pretreatment_Ok = 26,
        Pretreatment_No_Space = 27,
        Pretreatment_IO_Error = 28,
        Pretreatment_Net_Error = 29,
        Pretreatment_ServiceNoFile_Error = 30,
        Pretreatment_Params_Error = 31
    }

    /// <summary>
    /// 请求的任务状态
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// 启动中
        /// </summary>
        Starting,
        /// <summary>
        /// 已经启动
        /// </summary>
        Started,
        /// <summary>
        /// 被取消
        /// </summary>
        Canceled,
        /// <summary>
        /// 暂停中
        /// </summary>
        Suspended,
        /// <summary>
        /// 等待调度,等待OK后启动
        /// </summary>
        Waited,
        /// <summary>
        /// 完成
        /// </summary>
        Completed,
        /// <summary>
        /// 失败
        /// </summary>
        Failed
    }
    /// <summary>
    /// 任务控制接口
    /// <summary>
    public interface ITaskControl
    {
        /// <summary>
        /// 启动
        /// </summary>
        void Start();
        /// <summary>
        /// 取消
        /// </summary>
        void Cancel();
        /// <summary>
        /// 暂停
        /// </summary>
        void Suspend();
        /// <summary>
        /// 继续
        /// </summary>
        void Resume();
    }
    /// <summary>
    /// 请求的任务类型
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// 上传资源
        /// </summary>
        UploadResource = 1,

        /// <summary>
        /// 上传资源缩略图
        /// </summary>
        UploadResourceThumbnail = 2,

        /// <summary>
        /// 获取资源的下载URL
        /// </summary>
        GetDownloadUrl,

        /// <summary>
        /// 下载资源
        /// </summary>
        DownloadResource,

        /// <summary>
        /// 下载资源缩略图
        /// </summary>
        DownloadResourceThumbnail,

        /// <summary>
        /// 搜索资源元数据
        /// <summary>
        Search,

        /// <summary>
        /// 删除资源
        /// </summary>
        DeleteResource,

        /// <summary>
        /// 获取书籍的资源目录
        /// </summary>
        GetResourceDirectory,

        /// <summary>
        /// 获取全部书籍的目录
        /// </summary>
        GetAllBooksIndex,

        /// <summary>
        /// 更新资源描述信息
        /// </summary>
        UpdateResourceDescriptor,

        /// <summary>
        /// 获取资源描述信息
        /// </summary>
        GetResourceDescriptor,

        /// <summary>
        /// 增加书籍接口
        /// <summary>
        AddBookInfo,

        /// <summary>
        /// 删除书籍
        /// </summary>
        DeleteBookInfo,

        /// <summary>
        ///  获取书籍信息
        /// </summary>
        GetBookInfo,

        /// <summary>
        /// 更新书籍信息
        /// </summary>
        UpdateBookInfo,

        /// <summary>
        ///  更新审核状态接口
        /// </summary>
        UpdateAuditStatus,

        /// <summary>
        /// 生成图书资源统计信息接口
        /// </summary>
        UpdateBookResourceCount,

        /// <summary>
        /// 获取全部图书信息列表接口
        /// </summary>
        GetAllBookList,

        /// <summary>
        /// 增加出版方接口
        /// </summary>
        AddPublisher,

        /// <summary>
        /// 分页查询
        /// </summary>
        SearchByPage,

        /// <summary>
        /// This member is 21 because every member after UploadResourceThumbnail counts on from the
        /// one before. Inserting a member above it shifts this value and all later ones.
        /// </summary>
        YunSearchByPage,

        /// <summary>
        /// 查询增量更新
        /// </summary>
        SearchResourceUpdate,

        /// <summary>
        ///  获取全部图书信息集合
        /// </summary>
        GetAllBookInfoList,

        /// <summary>
        /// 创建网关用户
        /// </summary>
        RegisterUser,

        /// <summary>
        /// 获取验证码接口
        /// </summary>
        GetNonce,

        /// <summary>
        /// 登陆
        /// </summary>
        Login,

        /// <summary>
        /// 退出登录
        /// </summary>
        Logout,

        /// <summary>
        /// 增加一条用户操作审计记录
        /// </summary>
        AddUserAudit,

        /// <summary>
        /// 更改用户基本信息
        /// </summary>
        UpdateUserProfile,

        /// <summary>
        /// 获取用户的基本信息
        /// </summary>
        GetUserProfile,

        /// <summary>
        /// 重置用户密码
        /// </summary>
        ResetUserPassword,

        /// <summary>
        /// 获取书籍展示信息批量
        /// </summary>
        GetBookInfosBatch,

        /// <summary>
        /// 验证用户是否已存在
        /// </summary>
        CheckUserExist,

        /// <summary>
        /// 验证邮箱地址是否已存在
        /// </summary>
        CheckEMailExist,

        /// <summary>
        /// 用户修改密码
        /// </summary>
        ChangeUserPassword,

        /// <summary>
        /// 添加一条索引变化记录接口
        /// </summary>
        AddResourceAuditLog,

        /// <summary>
        /// 根据索引的ID获取一条索引变化记录接口
        /// </summary>
        GetResourceAuditLogByID,

        /// <summary>
        /// 获取书籍的资源统计信息
        /// </summary>
        GetBooksResourceStatistics,

        /// <summary>
        /// 获取书籍目录总和的资源统计信息
        /// </summary>
        GetBookDirectoryResourceStatistics,

        /// <summary>
        /// 上传带有页码信息的书籍资源
        /// </summary>
        UploadPageResource,

        /// <summary>
        /// 获取元数据field的集合
        /// </summary>
        GetMetaFields,

        /// <summary>
        /// This is the last member, with value 42. Add new members after it so that existing values
        /// stay the same. There is no member for 0, which an unset taskType holds.
        /// </summary>
        UploadBookDirectory
    }
}
