/*
 * Loads the poem catalogue from poem.xml in the poem resource folder into one shared static list
 * sorted by pinyin, and searches that list by substring. Initialize publishes the XML path
 * globally, builds one Poem from each child of the root element, picks a thumbnail with a fallback
 * image, then replaces the list with a sorted copy and sets Initialized. PoemView calls Initialize
 * only while Initialized is false. Dispose empties the list and clears the flag, so the next
 * caller reloads the file from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Logger;
using Model;
using WhiteboardModel;

namespace NewResourceThumbnail
{
    //静态类 无法被构造
    internal static class PoemManager
    {
        private static List<Poem> _poemList;

        public static List<Poem> PoemList
        {
            get
            {
                // Created lazily on first read, so callers never get null, even before Initialize
                // or after Dispose.
                return (_poemList ?? (_poemList = new List<Poem>()));
            }

            private set
            {
                _poemList = value;
            }
        }

        public static bool Initialized{ get; private set;}

        public static void Initialize()
        {
            //将诗歌资源的文件路径传递到全局变量中
            var filepath = Path.Combine(DirectoryStructure.PoemPath, "poem.xml");
            // The path is published before the existence check, so other code sees the expected
            // location even when the file is missing.
            WhiteboardModel.GlobalVariables.Instance.PoemResourceFile = filepath;
            if (!File.Exists(filepath))
            {
                Log.Error("没有安装基础资源包,poem.xml诗歌资源文件不存在!\r\n");
                // Initialized stays false here, so a later PoemView will try the load again.
                return;
            }

            // Clearing first keeps a repeated Initialize from adding every poem twice.
            PoemList.Clear();
            string xmlContent = File.ReadAllText(filepath);
            
            var xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched
            // while parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlContent);
            var rootNode = xmlDoc.DocumentElement;
            if (rootNode != null)
            {
                XmlNodeList mediaNodeList = rootNode.ChildNodes;
                // Each child of the root describes one poem, and its own children carry a "type"
                // attribute that says which field they hold.
                foreach (XmlNode node in mediaNodeList)
                {
                    XmlNodeList songList = node.ChildNodes;
                    Poem tempPoem = new Poem();
                    foreach (XmlNode songChildNode in songList)
                    {
                        var elementItem = (XmlElement)songChildNode;
                        // Lowercasing makes the type match case-insensitive, so "PoemName" and
                        // "poemname" both fill the name; unknown types are ignored.
                        string value = elementItem.Attributes["type"].Value.ToLower();
                        if (value == "poemname")
                        {
                            tempPoem.PoemName = elementItem.InnerText.Trim();
                        }
                        else if (value == "author")
                        {
                            tempPoem.PoemAuthor = elementItem.InnerText.Trim();
                        }
                        else if (value == "pinyin")
                        {
                            tempPoem.PinYin = elementItem.InnerText.Trim();
                        }
                    }
                    
                    // For a poem named "Spring" this is PoemPath\Spring\Spring_Thumbnail.jpg; if
                    // that file is absent, PoemPath\default.jpg is used instead.
                    string thumbnail = Path.Combine(DirectoryStructure.PoemPath, tempPoem.PoemName, tempPoem.PoemName + "_Thumbnail.jpg");
                    if (!File.Exists(thumbnail))
                    {
                        thumbnail = Path.Combine(DirectoryStructure.PoemPath, "default.jpg");
                    }
                    tempPoem.Thumbnail = thumbnail;
                    
                    // A missing pinyin becomes "a", which keeps PinYin non-empty for sorting and
                    // for PoemView's first-letter filter, where such poems fall into the A~G
                    // range.
                    if (string.IsNullOrEmpty(tempPoem.PinYin))
                    {
                        tempPoem.PinYin = "a";
                        Log.Error(string.Format("{0} 诗歌在poem.xml中没有拼音节点！", tempPoem.PoemName));
                    }
                    PoemList.Add(tempPoem);
                }
            }
            PoemList = GetOrderPoems(PoemList, true);

            Initialized = true;
        }

        /// <summary>
        /// Returns a new list ordered by PinYin; null input gives null, and if ordering throws, the
        /// error is logged and the input list is returned unsorted.
        /// </summary>
        private static List<Poem> GetOrderPoems(List<Poem> poemList, bool isAsc = true)
        {
            try
            {
                if (poemList == null)
                {
                    return null;
                }

                List<Poem> sortList;
                if (isAsc)
                {
                    sortList = poemList.OrderBy(item => item.PinYin).ToList();
                }
                else
                {
                    sortList = poemList.OrderByDescending(item => item.PinYin).ToList();
                }

                return sortList;
            }
            catch (Exception exp)
            {
                Log.Error("GetOrderPoems 异常,Error[{0}].", exp.Message);
                return poemList;
            }
        }

        /// <summary>
        /// 诗歌搜索，
        /// 当前考虑搜索诗歌名，作者名
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public static List<Poem> SearchPoem(string keyword)
        {
            // Ordinal, case-sensitive substring match on either the author or the poem name;
            // results keep the pinyin order of PoemList.
            List<Poem> poemSearchResult = PoemList.Where(poem => poem.PoemAuthor.Contains(keyword) || poem.PoemName.Contains(keyword)).ToList();
            return poemSearchResult;
        }

        /// <summary>
        /// Resetting Initialized makes the next PoemView reload the poems from disk.
        /// </summary>
        public static void Dispose()
        {
            PoemList.Clear();
            _poemList = null;
            Initialized = false;
        }
    }
}
