/*
 * Reads the content a card resource refers to and turns a resource object into what its card type
 * needs. That can be a list of words, a first word, a poem XML path, a dialogue XAML path, text
 * and audio pairs, or a gallery or class test file path. GetResContent first rebases stale file
 * paths in the resource onto its local folder. It then resolves the card's class name to a short
 * abbreviation through a static table and branches on that. Poem content lives in a separate
 * poem.dat package, mounted on first need, whose mount point is stored in
 * DirectoryStructure.PoemPath. The return type differs by card type, so callers must know what
 * they asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using DokanLib;
using Model;
using ResourceIO;
using System.IO;

namespace ComponentFactory
{
    public class CardReader
    {
        /// <summary>
        /// Set by the first LoadPoemRes call even when poem.dat is absent, so the mount is tried at
        /// most once per process.
        /// </summary>
        private static bool isPoemloaded = false;
        /// <summary>
        /// Maps card class names to the abbreviations used by GetResContent and
        /// AdvancedCardCreator. Older and newer namespaces of the same card share one abbreviation,
        /// e.g. both AdvancedCard.Poem.PoemCard and AdvancedCard.PoemCard.PoemCard give poem.
        /// </summary>
        private static System.Collections.Generic.IDictionary<string, string> typeDict;

        static CardReader()
        {
            typeDict = new Dictionary<string, string>();

            typeDict.Add("AdvancedCard.WordEvalCard.WordEvalCard", "en_word");
            typeDict.Add("AdvancedCard.CnWordEvalCard.CnWordEvalCard", "cn_word");
            typeDict.Add("AdvancedCard.Multimedia.GalleryControl", "gallery");

            typeDict.Add("AdvancedCard.WordEval.WordEvalCard", "en_word");
            typeDict.Add("AdvancedCard.CnWordEval.CnWordEvalCard", "cn_word");
            typeDict.Add("AdvancedCard.PoemCard.PoemCard", "poem");
            typeDict.Add("AdvancedCard.Poem.PoemCard", "poem");
            typeDict.Add("SituationalDialogue", "situ");
            typeDict.Add("ImatationRead", "immitate");
            typeDict.Add("AdvancedCard.ClassTest.ClassTestCardContainer", "classtest");
        }

        /// <summary>
        /// Must run before DirectoryStructure.PoemPath is read, which is why GetPoemRes calls it
        /// first.
        /// </summary>
        private static void LoadPoemRes()
        {

            if (!isPoemloaded)
            {
                string poemResFile = Path.Combine(DirectoryStructure.Resources_BasePath, "poem.dat");
                if (File.Exists(poemResFile))
                {
                    // The mounted package's path becomes the root under which poem folders are
                    // looked up.
                    MountedResourceItem mountedItem = MountedResourceItem.MountFile(poemResFile);
                    DirectoryStructure.PoemPath = mountedItem.MountToPath;
                }

                isPoemloaded = true;
            }
        }

        /// <summary>
        /// Rebases file paths stored in the resource onto its LocalFilePath when the stored path no
        /// longer exists. The object is changed in place and returned. For example, a missing audio
        /// attachment stored as D:\old\a.mp3 with LocalFilePath C:\res becomes C:\res\a.mp3. Paths
        /// that still exist are kept.
        /// </summary>
        private static ResourceObject XmalPathToContent(ResourceObject resObj)
        {
            string xaml = string.Empty;
            if (!string.IsNullOrEmpty(resObj.Xaml))
            {
                xaml = resObj.Xaml;
                if (System.IO.File.Exists(xaml))
                {
                    string content = System.IO.File.ReadAllText(xaml);
                }
                else
                {
                    xaml = resObj.Xaml;
                }
            }

            for (int i = 0; i < resObj.Attachments.Count; i++)
            {
                ResourceFile resFile = resObj.Attachments[i];
                // Only audio attachments are rebased; other attachment types keep their stored
                // names.
                if (resFile.FileType == "Audio")
                {
                    resFile.FileName = System.IO.File.Exists(resFile.FileName) 
                        ? resFile.FileName 
                        : GetPath(resObj.LocalFilePath, GetFileName(resFile.FileName));
                }
            }

            if (resObj.ExtendInfo != null)
            {
                int count = resObj.ExtendInfo.Count;
                for (int i = 0; i < count; i++)
                {
                    // Word-evaluation, gallery and class-test entries are the ones handled here,
                    // and in each the value rewritten is the first property.
                    if (resObj.ExtendInfo[i].ExtendInfoType == ExtendInfoType.SpeakEvaluation && resObj.ExtendInfo[i].Properties != null)
                    {
                        int count2 = resObj.ExtendInfo[i].Properties.Count;
                        for (int j = 0; j < count2; j++)
                        {
                            if (resObj.ExtendInfo[i].Properties[j].Key == KeyProperty.WordEvalResource)
                            {
                                resObj.ExtendInfo[i].Properties[0].Value =
                                    System.IO.File.Exists(resObj.ExtendInfo[i].Properties[0].Value.ToString())
                                        ? resObj.ExtendInfo[i].Properties[0].Value.ToString()
                                        : GetPath(resObj.LocalFilePath, GetFileName(resObj.ExtendInfo[i].Properties[0].Value.ToString()));
                            }
                        }
                    }
                    else if (resObj.ExtendInfo[i].ExtendInfoType == ExtendInfoType.Gallery && resObj.ExtendInfo[i].Properties != null)
                    {
                        string oldGalleryPath = resObj.ExtendInfo[i].Properties[0].Value.ToString();
                        resObj.ExtendInfo[i].Properties[0].Value =
                            System.IO.File.Exists(oldGalleryPath)
                                ? oldGalleryPath
                                : System.IO.Path.Combine(resObj.LocalFilePath, System.IO.Path.GetFileName(oldGalleryPath));
                    }
                    else if (resObj.ExtendInfo[i].ExtendInfoType == ExtendInfoType.ClassTest && resObj.ExtendInfo[i].Properties != null)
                    {
                        string oldB2File = resObj.ExtendInfo[i].Properties[0].Value.ToString();

                        resObj.ExtendInfo[i].Properties[0].Value =
                            System.IO.File.Exists(oldB2File)
                                ? oldB2File
                                : System.IO.Path.Combine(resObj.LocalFilePath, System.IO.Path.GetFileName(oldB2File));
                    }
                }
            }

            return resObj;
        }

        /// <summary>
        /// Joins with a single backslash: (C:\res, a.mp3) and (C:\res\, a.mp3) both give
        /// C:\res\a.mp3. An empty or null base returns the name unchanged.
        /// </summary>
        private static string GetPath(string basePath, string pathName)
        {
            if (string.IsNullOrEmpty(basePath))
                return pathName;
            else
                return basePath.EndsWith("\\") ? basePath + pathName : basePath + "\\" + pathName;
        }

        private static string GetFileName(string fileName)
        {
            fileName = fileName.Replace("file:///", string.Empty);  // interactive card may use this pattern.
            return System.IO.Path.GetFileName(fileName);
        }

        /// <summary>
        /// True only when the class is in typeDict and maps to that abbreviation. An unknown class
        /// gives false for every abbreviation.
        /// </summary>
        public static bool IsClassNameEqual(string advancedCardClass, string abbr)
        {
            return CardReader.typeDict.ContainsKey(advancedCardClass) && CardReader.typeDict[advancedCardClass] == abbr;
        }

        /// <summary>
        /// Loads the resource object for the file and passes it to GetResContent, so the return
        /// type follows the same per-card rules.
        /// </summary>
        public static object GetCardContentFromFile(string cardFile)
        {
            ResourceObject resObj = ResourceAccess.GetResourceObject(cardFile, true);
            return GetResContent(resObj);
        }

        /// <summary>
        /// The title is used as the poem name. The result is the poem's XML path, or an empty
        /// string when the poem is not found.
        /// </summary>
        public static string GetCardContentFromTitle(string title)
        {
            return GetPoemRes(title);
        }

        /// <summary>
        /// Looks for PoemPath\&lt;name&gt;\&lt;name&gt;.xml, e.g. name X gives PoemPath\X\X.xml.
        /// Returns an empty string when that file does not exist.
        /// </summary>
        private static string GetPoemRes(string poemName)
        {
            LoadPoemRes();
            string poemPath = System.IO.Path.Combine(DirectoryStructure.PoemPath, poemName);
            poemPath = System.IO.Path.Combine(poemPath, poemName + ".xml");
            if (!System.IO.File.Exists(poemPath))
                return string.Empty;

            return poemPath;
        }

        /// <summary>
        /// Checks only that poem.dat exists. It neither mounts the package nor changes
        /// isPoemloaded.
        /// </summary>
        public static bool IsPoemInstalled()
        {
            string poemResFile = Path.Combine(DirectoryStructure.Resources_BasePath, "poem.dat");
            return File.Exists(poemResFile);
        }

        /// <summary>
        /// The return type depends on the card. en_word gives a List&lt;string&gt; of words and
        /// cn_word a single word string. poem, situ, gallery and classtest give a path string, and
        /// immitate gives a list of text and audio pairs. No known class gives an empty string,
        /// while an unmatched class or a missing situ or immitate XAML gives null. Path rebasing
        /// runs first, so the lookups below see the corrected paths.
        /// </summary>
        public static object GetResContent(ResourceObject resourceObject)
        {
            resourceObject = XmalPathToContent(resourceObject);
            string advCardClass = resourceObject.IndexInfo.AdvancedCardClass;
            // With no class in the index, the first extend-info type name is used, if there is
            // one.
            if (String.IsNullOrEmpty(advCardClass) && resourceObject.ExtendInfo != null && resourceObject.ExtendInfo.Any())
                advCardClass = resourceObject.ExtendInfo.FirstOrDefault().ExtendInfoType.ToString();
            if (string.IsNullOrEmpty(advCardClass) ||
                IsClassNameEqual(advCardClass, "puzzel"))
                return string.Empty;
            if (IsClassNameEqual(advCardClass, "en_word"))
            {
                string evalCardXml = GetResourceObjectExtendInfoPropertyValue(resourceObject, ExtendInfoType.SpeakEvaluation,
                                                                              KeyProperty.WordEvalResource);
                return ReadEnEvalFromXml(evalCardXml);
            }
            else if (IsClassNameEqual(advCardClass, "cn_word"))
            {
                string xmlFile = GetResourceObjectExtendInfoPropertyValue(resourceObject, ExtendInfoType.SpeakEvaluation,
                                                                          KeyProperty.WordEvalResource);
                return ReadCnEvalFromXml(xmlFile);
            }
            else if (IsClassNameEqual(advCardClass, "poem"))
            {
                string poemName = GetResourceObjectExtendInfoPropertyValue(resourceObject, ExtendInfoType.Poem,
                                                                           KeyProperty.PoemResource);
                return GetPoemRes(poemName);
            }
            else if (IsClassNameEqual(advCardClass, "situ"))
            {
                // The dialogue XAML is expected in the resource folder, named after the index
                // code: code A1 gives LocalFilePath\A1.xaml. The path itself is returned, not its
                // content.
                string strXaml = Path.Combine(resourceObject.LocalFilePath, resourceObject.IndexInfo.Code + ".xaml");
                if (File.Exists(strXaml)) return strXaml;
            }
            else if (IsClassNameEqual(advCardClass, "immitate"))
            {
                // Uses the same file naming as the dialogue card, but the XAML is parsed into text
                // and audio pairs.
                string strXaml = Path.Combine(resourceObject.LocalFilePath, resourceObject.IndexInfo.Code + ".xaml");
                if (File.Exists(strXaml)) return ReadImmitateResource(strXaml);
            }
            else if (IsClassNameEqual(advCardClass, "gallery"))
            {
                string galleryResFile = GetResourceObjectExtendInfoPropertyValue(resourceObject,
                                                                                 ExtendInfoType.Gallery,
                                                                                 KeyProperty.GalleryResource);
                // Gallery and class-test cards return the rebased path from their extend info
                // without opening the file.
                return galleryResFile;
            }
            else if (IsClassNameEqual(advCardClass, "classtest"))
            {
                string strClassTestFile = GetResourceObjectExtendInfoPropertyValue(resourceObject,
                                                                                   ExtendInfoType.ClassTest,
                                                                                   KeyProperty.ClassTestResource);
                return strClassTestFile;
            }

            return null;
        }


        /// <summary>
        /// Collects the local paths of media named in a standard card's XAML by scanning its
        /// serialized text for file attributes. For example, FileName="media/a.png" yields a.png,
        /// which is combined into LocalFilePath\a.png. Attributes whose value has no file-name part
        /// are skipped.
        /// </summary>
        public static List<string> GetResFromStandardCard(ResourceObject resObj)
        {
            XDocument xDoc = XDocument.Load(resObj.Xaml);
            List<string> filePathList = new List<string>();
            string regexStr = string.Empty;
            MatchCollection matchCol = null;
            if (StandardCardOperation.IsTeachMaterialCard(resObj))
            {
                //属性必定需要是FilePath
                matchCol = Regex.Matches(xDoc.ToString(), "FilePath=\".+?\"");
            }
            else if (StandardCardOperation.IsResourceCard(resObj))
            {
                //属性必定需要是FileName
                matchCol = Regex.Matches(xDoc.ToString(), "FileName=\".+?\"");
            }
            foreach (Match item in matchCol)
            {
                // Takes the first quoted run inside the match. The attribute pattern is lazy, so
                // each match stops at the first closing quote after the value.
                string attrValue = Regex.Match(item.Value, "\".+?\"").Value;
                string fileName = Path.GetFileName(attrValue.Trim(new char[] { '"' }));  //去除头尾的 " "
                if (!string.IsNullOrEmpty(fileName))
                {
                    filePathList.Add(Path.Combine(resObj.LocalFilePath, fileName));
                }
            }
            return filePathList;
        }

        /// <summary>
        /// The key is not compared with each property's Key. For WordEvalResource, PoemResource,
        /// GalleryResource and ClassTestResource, the first property of the first matching entry
        /// that has properties is returned. Any other key, or no match, gives an empty string.
        /// </summary>
        private static string GetResourceObjectExtendInfoPropertyValue(ResourceObject resourceObject,
                                                                       ExtendInfoType extendInfoType,
                                                                       KeyProperty keyProperty)
        {
            string returnValue = string.Empty;
            if (resourceObject.ExtendInfo != null)
            {
                int count = resourceObject.ExtendInfo.Count;
                for (int i = 0; i < count; i++)
                {
                    ResourceExtendInfo resourceExtendInfo = resourceObject.ExtendInfo[i];
                    if (resourceExtendInfo.ExtendInfoType == extendInfoType &&
                        resourceExtendInfo.Properties != null)
                    {
                        int count2 = resourceExtendInfo.Properties.Count;
                        for (int index = 0; index < count2; index++)
                        {
                            switch (keyProperty)
                            {
                                case KeyProperty.WordEvalResource:
                                case KeyProperty.PoemResource:
                                    returnValue = resourceExtendInfo.Properties[index].Value.ToString();
                                    return returnValue;
                                case KeyProperty.GalleryResource:
                                case KeyProperty.ClassTestResource:
                                    returnValue = resourceExtendInfo.Properties[index].Value.ToString();
                                    return returnValue;
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Reads each AreaControl of a dialogue XAML into a pair of display text and audio path.
        /// The text is the first TextDataCollection string with markup tags removed, e.g.
        /// &lt;b&gt;Hi&lt;/b&gt; gives Hi. When that is empty, the note text is used instead. The
        /// audio path keeps only the file name and places it beside the XAML file.
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadSitudlgResource(string xaml)
        {
            List<KeyValuePair<string, string>> kvps = new List<KeyValuePair<string, string>>();
            XDocument xDoc = XDocument.Load(xaml);
            XNamespace ti = "clr-namespace:ResourceElementCtl;assembly=ResourceElementCtl";
            XNamespace mscorlib = "clr-namespace:System;assembly=mscorlib";
            XNamespace ctl = "clr-namespace:ResourceElementCtl.Interface;assembly=ResourceElementCtl";
            XNamespace model = "clr-namespace:Model;assembly=Model";
            XNamespace winfx = "http://schemas.microsoft.com/winfx/2006/xaml";


            IEnumerable<XElement> areaCtrls = from ctrl in xDoc.Descendants(ti + "AreaControl")
                                              select ctrl;
            foreach (var item in areaCtrls)
            {
                string text = item.Element(ti + "AreaControl.TextDataCollection").Element(mscorlib + "String").Value;
                text = System.Text.RegularExpressions.Regex.Replace(text, "<.+?>", "");
                if (string.IsNullOrEmpty(text))
                {
                    text = item.Element(ti + "AreaControl.NoteDataCollection").Element(mscorlib + "String").Value;
                    text = System.Text.RegularExpressions.Regex.Replace(text, "<.+?>", "");
                }

                string audioPath = item.Element(ti + "AreaControl.FirstLanguageAudioInfoCollection").Element(ctl + "AudioInfo").Attribute("FilePath").Value;
                audioPath = Path.Combine(Path.GetDirectoryName(xaml), Path.GetFileName(audioPath));  //剔除xaml原始地址

                kvps.Add(new KeyValuePair<string, string>(text, audioPath));
            }
            return kvps;
        }

        /// <summary>
        /// Works like ReadSitudlgResource, with two differences. Controls without an AudioInfo
        /// element are skipped. A document with no AreaControl is read from its TextControl
        /// elements instead, using the same text, note and audio rules.
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadImmitateResource(string xaml)
        {
            List<KeyValuePair<string, string>> kvps = new List<KeyValuePair<string, string>>();
            XDocument xDoc = XDocument.Load(xaml);
            XNamespace ti = "clr-namespace:ResourceElementCtl;assembly=ResourceElementCtl";
            XNamespace mscorlib = "clr-namespace:System;assembly=mscorlib";
            XNamespace ctl = "clr-namespace:ResourceElementCtl.Interface;assembly=ResourceElementCtl";
            XNamespace model = "clr-namespace:Model;assembly=Model";
            XNamespace winfx = "http://schemas.microsoft.com/winfx/2006/xaml";

            IEnumerable<XElement> areaCtrls = from ctrl in xDoc.Descendants(ti + "AreaControl")
                                              select ctrl;

            if (areaCtrls.Count() != 0)
            {
                foreach (var item in xDoc.Descendants(ti + "AreaControl"))
                {
                    string text = item.Element(ti + "AreaControl.TextDataCollection").Element(mscorlib + "String").Value;
                    text = System.Text.RegularExpressions.Regex.Replace(text, "<.+?>", "");
                    if (string.IsNullOrEmpty(text))
                    {
                        text = item.Element(ti + "AreaControl.NoteDataCollection").Element(mscorlib + "String").Value;
                        text = System.Text.RegularExpressions.Regex.Replace(text, "<.+?>", "");
                    }

                    XElement audioInfoElement = item.Element(ti + "AreaControl.FirstLanguageAudioInfoCollection").Element(ctl + "AudioInfo");
                    // Entries without audio are left out, so the result can hold fewer pairs than
                    // there are controls.
                    if (audioInfoElement != null)
                    {
                        string audioPath = item.Element(ti + "AreaControl.FirstLanguageAudioInfoCollection").Element(ctl + "AudioInfo").Attribute("FilePath").Value;
                        audioPath = Path.Combine(Path.GetDirectoryName(xaml), Path.GetFileName(audioPath));  //剔除xaml原始地址
                        kvps.Add(new KeyValuePair<string, string>(text, audioPath));
                    }
                }
            }
            else
            {
                foreach (var item in xDoc.Descendants(ti + "TextControl"))
                {
                    string text = item.Element(ti + "TextControl.TextDataCollection").Element(mscorlib + "String").Value;
                    text = System.Text.RegularExpressions.Regex.Replace(text, "<.+?>", "");
                    if (string.IsNullOrEmpty(text))
                    {
                        text = item.Element(ti + "TextControl.NoteDataCollection").Element(mscorlib + "String").Value;
                        text = System.Text.RegularExpressions.Regex.Replace(text, "<.+?>", "");
                    }

                    XElement audioInfoElement = item.Element(ti + "TextControl.FirstLanguageAudioInfoCollection").Element(ctl + "AudioInfo");
                    if (audioInfoElement != null)
                    {
                        string audioPath = item.Element(ti + "TextControl.FirstLanguageAudioInfoCollection").Element(ctl + "AudioInfo").Attribute("FilePath").Value;
                        audioPath = Path.Combine(Path.GetDirectoryName(xaml), Path.GetFileName(audioPath));  //剔除xaml原始地址
                        kvps.Add(new KeyValuePair<string, string>(text, audioPath));
                    }
                }
            }

            return kvps;
        }


        /// <summary>
        /// Returns the text of every Word element, at any depth, in document order.
        /// </summary>
        private static List<string> ReadEnEvalFromXml(string evalCardXml)
        {
            XDocument xDoc = XDocument.Load(evalCardXml);
            IEnumerable<XElement> words = xDoc.Descendants("Word");
            List<string> wordsList = words.Select(word => word.Value).ToList();
            return wordsList;
        }

        /// <summary>
        /// Returns only the first Word element's text, or an empty string when there is none.
        /// </summary>
        private static string ReadCnEvalFromXml(string xmlFile)
        {
            string content = string.Empty;
            XDocument xDoc = XDocument.Load(xmlFile);
            List<XElement> words = xDoc.Descendants("Word").ToList();
            if (words.Count != 0)
                content = words[0].Value;
            return content;
        }
    }
}
