/*
 * Supplies the Chinese text labels for user-activity tracking and a helper that wraps key/value
 * pairs in XML-style tags. UserTrackAction and UserTrackMoodule hold public static string fields,
 * not constants, so their values can be reassigned at run time. Several action fields share
 * identical text, so a recorded label alone does not always identify which field produced it.
 * UseDataTrackSerializeHelper joins pairs as sibling elements, optionally under a root element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonUtils;

namespace WhiteboardModel
{
    /// <summary>
    /// 操作行为
    /// </summary>
    public static class UserTrackAction
    {
        /// <summary>
        /// Each field holds the Chinese label for one user action; being static and writable, any
        /// code can change it.
        /// </summary>
        public static string AppWhiteBoardStart = "启动";
        public static string AppWhiteBoardExit = "关闭";
        public static string MouseOperation = "使用鼠标";
        public static string PenOperation = "使用画笔";
        public static string EraserOperation = "使用板擦";
        public static string VectorGraphOperation = "使用图形";
        public static string WordSearchOperation = "使用划词搜索";
        public static string UseResourceLibrary = "使用资源库";
        public static string UpClickCount = "使用工具栏上移";
        public static string DownClickCount = "使用工具栏下移";
        public static string FocusOperation = "使用聚焦";
        public static string SinglePageOperation = "使用单页";
        public static string DoublePageOperation = "使用双页";
        public static string MultiPageOperation = "使用连续页";
        public static string TextOperation = "使用文本输入";
        public static string SaveOperation = "使用保存";
        public static string CurtainOperation = "使用幕布";
        public static string KeyboardOpeartion = "使用键盘";
        public static string FullScreenOperation = "使用全屏";
        public static string ToolbarOpenResouces = "使用打开";
        public static string ModifyPageBackgroundOperation = "使用背景修改";
        public static string ScreenCaptureOperation = "使用截屏";
        public static string RecordScreenOperation = "使用录屏";
        public static string UDiskQuickEntry = "使用U盘快速入口";
        public static string ZoomPage = "使用页面放缩";
        public static string UseCamera = "使用高拍仪";

        //划词搜索
        public static string WordSearch_StartSearch = "开始划词搜索";
        public static string WordSearch_ChangeKeywordSelection = "修改候选词";
        public static string SwitchLanguage = "中英文切换";
        public static string WordSearch_UseUDiskResources = "使用U盘资源";
        public static string WordSearch_UsePoemCard = "使用诗词对答卡片";
        public static string WordSearch_UseMatts = "使用笔顺库";
        public static string WordSearch_UseEnWord = "使用英文词典";
        public static string WordSearch_DrawCircle = "画圈";

        // 资源打开方式 
        public static string OpenResources = "打开资源";
        public static string DownloadResources = "下载资源";
        public static string OpenNetdriveResources = "打开网盘资源";
        public static string DownloadNetdriveResources = "下载网盘资源";
        public static string OpenSchoolResources = "打开校本资源";
        public static string DownloadSchoolResources = "下载校本资源";
        public static string OpenRemoteResources = "打开云资源";
        public static string OpenProvinceResources = "打开省市资源";
        public static string OpenRegionResources = "打开区县资源";
        public static string DownloadRemoteResources = "下载云资源";
        public static string OpenMilefenResources = "打开预置资源";
        public static string DownloadProvinceResources = "下载省市资源";
        public static string DownloadRegionResources = "下载区县资源";

        /// <summary>
        /// Same text as WordSearch_UsePoemCard and PoemCard, so the stored label cannot tell these
        /// three apart.
        /// </summary>
        public static string UsePoemCard = "使用诗词对答卡片";
        public static string UseMusicArea = "使用音乐卡片";
        public static string UseCentralLibraryResource = "使用央馆资源";
        public static string UseMoreResouces = "使用更多资源";

        public static string UseReadTrack = "朗读跟踪";
        public static string UseDemoSample = "使用演示样例";
        /// <summary>
        /// Same text as WordSearch_UseUDiskResources.
        /// </summary>
        public static string UseUDiskResources = "使用U盘资源";
        public static string UseVirLabResources = "使用虚拟实验资源";

        public static string UseChineseRecgnization = "使用中文识别";
        public static string UseEnglishRecgnization = "使用英文识别";
        public static string UseInkSearch = "使用搜索";
        public static string UsePhoneticRecgnization = "使用拼音识别";
        /// <summary>
        /// Same text as ModifyVectorProperty; likewise, UseInkSearch matches UseTextSearch.
        /// </summary>
        public static string ModifyInkProperty = "使用属性修改";

        //手写识别卡片
        public static string HandWritingCard_CnEval_Syllable = "使用中文单字评测";
        public static string HandWritingCard_CnEval_Word = "使用中文词语评测";
        public static string HandWritingCard_EnEval = "使用英语评测";
        public static string HandWritingCard_WordUpScreen = "使用文字上屏";
        public static string HandWritingCard_PinYin = "使用拼音标注";
        public static string HandWritingCard_VoiceSynthesize = "使用语音合成";
        public static string HandWritingCard_EnDictionay = "使用英语词典";
        public static string HandWritingCard_TianZiGe = "使用田字格";
        /// <summary>
        /// Same text as WordSearch_UseMatts; HandWritingCard_PinYin likewise matches GetPhonetic.
        /// </summary>
        public static string HandWritingCard_Matts = "使用笔顺库";

        public static string ModifyVectorProperty = "使用属性修改";
        /// <summary>
        /// Same text as FullScreenOperation.
        /// </summary>
        public static string FullScreenClick = "使用全屏";

        //图片
        public static string RotatePhoto = "使用旋转";
        public static string ImageCropOperation = "使用图片剪裁";

        public static string UseTextSearch = "使用搜索";
        public static string UseTextEditor = "使用文本编辑器";
        public static string GetPhonetic = "使用拼音标注";
        public static string UseSoftKeyboard = "使用屏幕键盘";
        public static string UseVoiceInput = "使用语音输入";

        public static string UseInkInput = "使用手写输入";

        public static string UseCard = "使用普通卡片";
        public static string CnSyllableEvaluatedCard = "使用中文单字评测卡片";
        public static string CnWordEvaluatedCard = "使用中文词语评测卡片";
        public static string WordEvaluateCard = "使用单词评测卡片";
        public static string ImitateReadCard = "使用模仿朗读卡片";
        public static string SituDlgCard = "使用情景对话卡片";
        public static string PoemCard = "使用诗词对答卡片";
        public static string Gallery = "使用画廊";
        public static string ClassTest = "使用课堂测验卡片";

        public static string UserInformationPost = "用户反馈信息提交";
    }

    /// <summary>
    /// 模块
    /// </summary>
    public static class UserTrackMoodule
    {
        /// <summary>
        /// Module labels in Chinese, static and writable like the action labels.
        /// </summary>
        public static string WhiteBoardApp = "电子白板主程序";
        public static string Toolbox = "白板工具栏";
        public static string ResourcesLibrary = "资源库";
        public static string WordSearch = "划词搜索";
        public static string InkObject = "笔迹对象";
        public static string HandWritingCard = "手写识别卡片";
        public static string VectorObject = "图形对象";
        public static string TextObject = "文本对象";
        public static string Photo = "图片对象";
        public static string TextEditor = "文本编辑器";
        public static string PhoneticCard = "注音卡片";
        public static string Card = "卡包/卡片";
        public static string UserFeedBack = "用户反馈";

        //额外属性赋值 用于对于额外属性的赋值
        public static string AllDownloadedResOpen = "下载完成后立即打开";        
    }


    /// <summary>
    /// 产生Xml操作轨迹数据
    /// </summary>
    public static class UseDataTrackSerializeHelper
    {
        /// <summary>
        /// Keys become tag names and values are appended verbatim, with no escaping. Example: root
        /// "track" with (module, 资源库) and (action, 使用打开) gives
        /// &lt;track&gt;&lt;module&gt;资源库&lt;/module&gt;&lt;action&gt;使用打开&lt;/action&gt;&lt;/track&gt;.
        /// </summary>
        public static string Serialize(string root, List<KeyValuePair<string, string>> keyValPairList)
        {
            // A null or empty list returns an empty string even when root is set, so no empty root
            // element is produced.
            if (keyValPairList == null || keyValPairList.Count == 0)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            // An empty root omits the wrapper and returns only the sibling elements.
            if (root != "")
                sb.Append("<" + root + ">");
            foreach (KeyValuePair<string, string> pair in keyValPairList)
            {
                sb.Append("<" + pair.Key + ">");
                sb.Append(pair.Value);
                sb.Append("</" + pair.Key + ">");
            }
            if (root != "")
                sb.Append("</" + root + ">");
            return sb.ToString();
        }

        /// <summary>
        /// Produces the same output as the List overload, but from a params array. Calling it with
        /// a root and no pairs returns an empty string.
        /// </summary>
        public static string Serialize(string root, params KeyValuePair<string, string>[] keyValPairList)
        {
            if (keyValPairList == null || keyValPairList.Count() == 0)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            if (root != "")
                sb.Append("<" + root + ">");
            foreach (KeyValuePair<string, string> pair in keyValPairList)
            {
                sb.Append("<" + pair.Key + ">");
                sb.Append(pair.Value);
                sb.Append("</" + pair.Key + ">");
            }
            if (root != "")
                sb.Append("</" + root + ">");
            return sb.ToString();
        }
    }
}
