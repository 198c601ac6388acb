namespace Model
{
    /// <summary>
    /// 描述 Mivetro 系统能够解析的资源类型
    /// </summary>
    public enum MivetroResourceType
    {
        /// <summary>
        /// 未定义
        /// </summary>
        Undefined = 0000,

        /// <summary>
        /// 教学设计 
        /// </summary>
        TechingDesign = 0100,

        /// <summary>
        /// 教学设计(未定义)
        /// </summary>
        TechingDesing_General = 101,

        /// <summary>
        /// 授课实录 
        /// </summary>
        TeachingRecord = 0200,

        /// <summary>
        /// 授课实录(未定义)
        /// </summary>
        TeachingRecord_General = 0201,

        /// <summary>
        /// 媒体资料 
        /// </summary>
        Media = 0300,

        /// <summary>
        /// 媒体资料(未定义)
        /// </summary>
        Media_General = 0301,

        /// <summary>
        /// 媒体资源(文本)
        /// </summary>
        Media_Txt = 0302,

        /// <summary>
        /// 媒体资源(图片)
        /// </summary>
        Media_Image = 0303,

        /// <summary>
        /// 媒体资源(声音)
        /// </summary>
        Media_Audio =0304,

        /// <summary>
        /// 媒体资源(视频)
        /// </summary>
        Media_Video = 0305,

        /// <summary>
        /// 媒体资源(媒体动画)
        /// </summary>
        Media_Animaton = 0306,

        /// <summary>
        /// 媒体资源(网页)
        /// </summary>
        Media_Webpage = 0307,

        /// <summary>
        /// 媒体资源(压缩包)
        /// </summary>
        Media_Zip = 0308,

        /// <summary>
        /// 测试题 
        /// </summary>
        TestQuestion = 0400,

        /// <summary>
        /// 测试题(未定义) 
        /// </summary>
        TestQuestion_General = 0401,

        /// <summary>
        /// 试卷 
        /// </summary>
        TestPaper = 0500,

        /// <summary>
        /// 试卷(未定义) 
        /// </summary>
        TestPaper_General = 0501,

        /// <summary>
        /// 课件
        /// </summary>
        CourseWare  = 0600,

        /// <summary>
        /// 课件(未定义) 
        /// </summary>
        CourseWare_General = 0601,

        /// <summary>
        /// 课件PPT
        /// </summary>
        CourseWare_PPT = 0602,

        /// <summary>
        /// 课件(页)
        /// </summary>
        CourseWare_Page = 0603,

        /// <summary>
        /// 课件(板书)
        /// </summary>
        CourseWare_Stroke = 0604,

        /// <summary>
        /// 课件(实验模型)
        /// </summary>
        CourseWare_Experiment = 0605,

        /// <summary>
        /// 课件(电子书资源)
        /// </summary>
        CourseWare_BBTResource = 0606,

        /// <summary>
        /// 案例 
        /// </summary>
        Case = 0700,

        /// <summary>
        /// 案例(未定义) 
        /// </summary>
        Case_General = 0701,

        /// <summary>
        /// 文档
        /// </summary>
        Document  = 0800,

        /// <summary>
        /// 文档(未定义)
        /// </summary>
        Document_Genral = 0801,

        /// <summary>
        /// 文档(初稿)
        /// </summary>
        Document_Manuscript = 0802,

        /// <summary>
        /// 文档(论文)
        /// </summary>
        Document_Thesis = 0803,

        /// <summary>
        /// OnLine课程资源
        /// </summary>
        OnlineCourse = 0900,

        /// <summary>
        /// OnLine课程资源(未定义) 
        /// </summary>
        OnlineCourse_General = 0901,

        /// <summary>
        /// 常见问题
        /// </summary>
        FAQ = 1000,

        /// <summary>
        /// 常见问题(未定义)
        /// </summary>
        FAQ_General = 1001,

        /// <summary>
        /// 资源索引
        /// </summary>
        ResourceIndex = 1100,

        /// <summary>
        /// 资源索引(未定义) 
        /// </summary>
        ResourceIndex_General = 1101,

        /// <summary>
        /// 资源索引(XML中带有书的信息) 
        /// </summary>
        ResourceIndex_Book = 1102,

        /// <summary>
        /// 语音应用
        /// </summary>
        VoiceApp = 1200,

        /// <summary>
        /// 语音应用(未定义) 
        /// </summary>
        VoiceApp_General = 1201,

        /// <summary>
        /// 资源画廊 
        /// </summary>
        VoiceApp_Gallery = 1202,

        /// <summary>
        /// 多媒体卡
        /// </summary>
        VocieApp_Multimedia = 1203,

        /// <summary>
        /// 课堂检测 
        /// </summary>
        VocieApp_ClassTest = 1204,

        /// <summary>
        /// 卡包
        /// </summary>
        VoiceApp_CardPackage = 1205,

        /// <summary>
        /// 卡包的单一卡片
        /// </summary>
        VoiceApp_Card = 1206,

        /// <summary>
        /// 电子书切片
        /// </summary>
        VoiceApp_EBookSlice = 1208,

        /// <summary>
        /// 诗词朗读
        /// </summary>
        VoiceApp_Poem = 1209,

        /// <summary>
        /// 语音评测
        /// </summary>
        VoiceApp_Eval = 1210,

        /// <summary>
        /// 文本朗读
        /// </summary>
        VoiceApp_TTS = 1211,

        /// <summary>
        /// 情景对话
        /// </summary>
        VoiceApp_Dialog = 1212,

        /// <summary>
        /// 习题讲解
        /// </summary>
        DifficultPoint = 1300,

        /// <summary>
        /// 讲解(未定义)
        /// </summary>
        DiffcultPoint_General = 1301,

        /// <summary>
        /// 电子书
        /// </summary>
        EBook = 1400,

        /// <summary>
        /// 电子书(未定义) 
        /// </summary>
        EBook_General = 1401,

        /// <summary>
        /// 电子书(板书通) 
        /// </summary>
        EBook_BBT = 1402,

        /// <summary>
        /// 电子书 (阅读器)
        /// </summary>
        EBook_iFlybook = 1403,

        /// <summary>
        /// 电子书 (阅读器-Android)
        /// </summary>
        EBook_iFlybook_Android = 1404,

        /// <summary>
        /// 电子书资源文件
        /// </summary>
        Ebook_Resource = 1405
    }
}
