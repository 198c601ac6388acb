/*
 * Serializable model of a test: a TestInfor holds a title, a test type and a list of TestItem
 * questions, and each question holds AnswerOption entries. Setting FilePath rebinds picture paths
 * inside the items to the folder of that file. Items must therefore be assigned before FilePath,
 * because the setter walks that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace AdvancedCard.ClassTest.Model
{
    [Serializable]
    public class TestInfor
    {
        string _headTitle = string.Empty;

        private TestType _type;

        private List<TestItem> _items;

        private string _filePath = string.Empty;

        public string HeadTitle 
        {  
            get {return _headTitle;}
            set { _headTitle = value;}
        }
        public TestType Type { 
            get { return _type; }
            set { _type = value; }
        }
        public List<TestItem> Items
        {
            get{ return _items;}
            set{_items=value;}
        }
        public string FilePath 
        {
            get 
            { 
                return _filePath; 
            }
            // Stores the path first, then rewrites paths only if the file exists. An empty or
            // missing path leaves every item untouched.
            set 
            {   _filePath = value;
                if (string.IsNullOrEmpty(_filePath)||!File.Exists(_filePath))
                    return;
                foreach (TestItem item in _items)
                {
                    // For picture tests the answer options hold the image paths; for picture-text
                    // tests the item's ImgUrl does. Items of other types are not changed.
                    if (item.Type == TestType.PicTest)
                    {
                        foreach (AnswerOption a in item.Answers)
                        {
                            // Empty option text stays empty instead of becoming a bare folder
                            // path.
                            if (a.Option!="")
                            {
                                // Keeps only the file name and prefixes the parent folder of
                                // FilePath, e.g. FilePath C:\t\a.xml and option D:\x\p1.png give
                                // C:\t\p1.png.
                                a.Option = Directory.GetParent(_filePath) + "\\" + Path.GetFileName(a.Option);
                            }
                            
                        }
                        
                    }
                    else if (item.Type == TestType.PicTextTest)
                    {
                        if (item.ImgUrl!="")
                        {
                            item.ImgUrl = Directory.GetParent(_filePath) + "\\" + Path.GetFileName(item.ImgUrl);
                        }
                        
                    }
                }
            }
        }
    }

    [Serializable]
    public class TestItem
    {
        private int _index;

        private TestType _type;

        string _content = string.Empty;

        private List<AnswerOption> _answers;

        /// <summary>
        /// Holds -1 until assigned, which is outside the range of any list index.
        /// </summary>
        int _rightAnswerIndex = -1;

        string _imgUrl = string.Empty;

        public int Index { 
            get { return _index; }
            set { _index = value; }
        }
        public TestType Type {
            get { return _type; }
            set { _type = value; }
        }
        public string Content {
            get { return _content; }
            set { _content = value; }
        }
        public List<AnswerOption> Answers {
            get { return _answers; }
            set { _answers = value; }
        }
        /// <summary>
        /// 正确答案索引
        /// </summary>
        public int RightAnswerIndex {
            get { return _rightAnswerIndex; }
            set { _rightAnswerIndex = value; }
        }
        public string ImgUrl
        {
            get { return _imgUrl; }
            set { _imgUrl = value; }
        }
    }

    [Serializable]
    public class AnswerOption
    {
        private int _index;
        string _option = string.Empty;

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
        public string Option
        {
            get { return _option; }
            set { _option = value; }
        }
    }
}
