/*
 * Holds a subject resource's descriptive fields and converts between Chinese text labels and the
 * SubjectName and SubjectType enums. The two lookup dictionaries are static, so every instance
 * shares them. They are built lazily on the first conversion call. Text-to-enum lookups trim their
 * input; an unknown or null label is logged and falls back to the Rests value. The reverse
 * conversion scans for the matching key and returns an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Model;
using ResourceIO;
using System.Windows;



namespace WhiteboardModel
{
    /// <summary>
    /// 科目，以中文形式存储的科目与SubjectName的转换
    /// </summary>
    public class SubjectTool
    {

        /// <summary>
        /// ID输入ID
        /// </summary>
        public string ID { get; set; }


        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 科目
        /// </summary>
        public SubjectName Subject { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public SubjectType SType { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public string Classify { get; set; }
        /// <summary>
        /// 关键词
        /// </summary>
        public string KeyWords { get; set; }
        /// <summary>
        /// 资源路径
        /// </summary>
        public string ResourcePath { get; set; }
        /// <summary>
        /// 缩略图文件
        /// </summary>
        public string Thumbnail { get; set; }


        /// <summary>
        /// 备用1
        /// </summary>
        public string Reserver1Word { get; set; }




        /// <summary>
        /// Shared by all instances and null until InitDic fills them; each maps a Chinese label to
        /// exactly one enum value.
        /// </summary>
        private static Dictionary<string, SubjectName> dicSubjectName;
        private static Dictionary<string, SubjectType> dicSubjectType;
        /// <summary>
        /// 初始化科目字典，为提升运行效率
        /// </summary>
        private void InitDic()
        {
            // Each dictionary is built only while it is still null. Without this check, a second
            // call would re-add keys and Dictionary.Add would throw on the duplicate.
            if (dicSubjectName == null)
            {
                dicSubjectName = new Dictionary<string, SubjectName>();
                dicSubjectName.Add("化学", SubjectName.Chemistry);
                dicSubjectName.Add("物理", SubjectName.Physics);
                dicSubjectName.Add("数学", SubjectName.Math);
                dicSubjectName.Add("语文", SubjectName.Chinease);
                dicSubjectName.Add("英语", SubjectName.English);
                dicSubjectName.Add("历史", SubjectName.History);
                dicSubjectName.Add("政治", SubjectName.Political);
                dicSubjectName.Add("思想品德", SubjectName.ThoughtAndQualities);
                dicSubjectName.Add("法律", SubjectName.Law);
                dicSubjectName.Add("其他", SubjectName.Rests);
            }
            if (dicSubjectType == null)
            {
                dicSubjectType = new Dictionary<string, SubjectType>();
                dicSubjectType.Add("矢量图", SubjectType.Vectogram);
                dicSubjectType.Add("文本", SubjectType.Text);
                dicSubjectType.Add("音频", SubjectType.Audio);
                dicSubjectType.Add("视频", SubjectType.Video);
                dicSubjectType.Add("可执行程序", SubjectType.ExecutableProgram);
                dicSubjectType.Add("动画", SubjectType.Flash);
                dicSubjectType.Add("其他", SubjectType.Rests);
            }
        }



        /// <summary>
        /// Example: " 数学 " is trimmed to "数学" and gives Math. A label not in the table throws
        /// KeyNotFoundException and null throws on Trim; both are caught, logged and return Rests.
        /// </summary>
        public SubjectName ConvertStringToSubjectName(string strSubjectName)
        {
            try
            {
                if (dicSubjectName == null)
                {
                    InitDic();
                }
                
                return dicSubjectName[strSubjectName.Trim()];
            }
            catch (Exception ex)
            {
                Logger.Log.Error("没有该科目，Error[{0}]", ex.Message);
                return SubjectName.Rests;
            }
        }

        public string ConvertSubjectNameToString(SubjectName subjectName)
        {
            try
            {
                if (dicSubjectName == null)
                {
                    InitDic();
                }
                // Linear scan over the dictionary. Each SubjectName appears once as a value, so
                // the key found is unique; for example, Math gives "数学". A value with no entry
                // falls through to the empty string.
                foreach (KeyValuePair<string, SubjectName> kvp in dicSubjectName)
                {
                    if (kvp.Value == subjectName)
                    {
                        return kvp.Key;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("没有该科目，Error[{0}]", ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Same pattern as ConvertStringToSubjectName, but uses the type table: "视频" gives Video,
        /// and an unknown, padded-only-by-spaces-but-missing or null label gives Rests.
        /// </summary>
        public SubjectType ConvertStringToSubjectType(string strSubjectType)
        {
            try
            {
                if (dicSubjectType == null)
                {
                    InitDic();
                }
                return dicSubjectType[strSubjectType.Trim()];
            }
            catch (Exception ex)
            {
                Logger.Log.Error("没有该科目类型，Error[{0}]", ex.Message);
                return SubjectType.Rests;
            }
        }


    }
}
