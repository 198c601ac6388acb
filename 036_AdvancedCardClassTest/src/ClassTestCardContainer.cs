using AdvancedCard.ClassTest.Model;
using Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// 随堂测试卡片容器
    /// </summary>
    public class ClassTestCardContainer : ContentControl, IResourceControl, IDisposable, IAdvancedCard
    {
        /// <summary>
        /// 运行模式随堂测试卡片
        /// </summary>
        private TestBoxDesign runtimeCard;
        /// <summary>
        /// 设计模式随堂测试卡片
        /// </summary>
        private TestBoxDesign designCard;
        /// <summary>
        /// 预览模式随堂测试卡片
        /// </summary>
        private TestBoxPreview previewCard;

        /// <summary>
        /// 用户操作交互事件集合
        /// </summary>
        public event EventHandler<UserTrackArgs> UserTraking;

        /// <summary>
        /// 关闭卡片
        /// </summary>
        public Action OnClose = () => { };
        /// <summary>
        /// 向容器传入结构体
        /// </summary>
        public Action<TestInfor> CreateCard = (TestInfor testInfor) => { };
        /// <summary>
        /// 拖拽创建
        /// </summary>
        public Action<Point> DragExecute = (Point point) => { };
        /// <summary>
        /// 初始化
        /// </summary>
        public ClassTestCardContainer() { }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="model"></param>
        public ClassTestCardContainer(TestType type, AdvancedCardModel model)
        {
            // Type is set before CardModel because the Design branch of the CardModel setter
            // passes _type to designCard.Init.
            this.Type = type;
            CardModel = model;
        }

        private TestType _type;

        /// <summary>
        /// 问题类型
        /// </summary>
        public TestType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }


        /// <summary>
        /// 释放卡资源
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// 序列化XML
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            return string.Empty;
        }
        /// <summary>
        /// 保存XML
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string Save(string path)
        {
            // Only the preview card saves. In any other mode, or before a preview card exists, the
            // result is an empty string.
            if(CardModel == AdvancedCardModel.Preview)
            {
                if (previewCard != null)
                {
                    var xmlFile = previewCard.Sava(path, this.SaveID);
                    return xmlFile;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取或设置保存ID
        /// </summary>
        public string SaveID
        {
            get;
            set;
        }

        /// <summary>
        /// 卡片的内部宽度
        /// </summary>
        public double InnerWidth
        {
            get
            {
                // This is the laid-out size, which is 0 before the first layout pass; values
                // assigned through the setter are ignored.
                return this.ActualWidth;
            }
            set { }
        }

        /// <summary>
        /// 卡片的内部高度
        /// </summary>
        public double InnerHeight
        {
            get
            {
                return this.ActualHeight;
            }
            set { }
        }

        /// <summary>
        /// 卡片键盘按下事件处理
        /// </summary>
        public void DoPreviewKeyDownHandler(KeyEventArgs e)
        {

        }
        /// <summary>
        /// 消息提示事件委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public object OnMessageReceived(object sender, string key, object value)
        {
            // Every call returns a new empty object, whatever the key or value.
            return new object();
        }
        /// <summary>
        /// 消息提示事件
        /// </summary>
        public event MessageNotifyHandler MessageNofiying;

        /// <summary>
        /// 随堂测试的模式
        /// </summary>
        public AdvancedCardModel CardModel
        {
            get
            {
                return _cardModel;
            }
            set
            {
                _cardModel = value;
                // Each assignment replaces Content with the card for that mode. Cards are created
                // once and reused on later switches.
                switch (_cardModel)
                {
                    case AdvancedCardModel.Design:
                        if (designCard == null)
                            designCard = new TestBoxDesign();
                        // The forwarders read the container's delegate fields at call time, so
                        // replacing DragExecute, OnClose or CreateCard afterwards still reaches
                        // the design card. They are wired again on every switch to Design.
                        designCard.DragExecute = (point) =>
                        {
                            DragExecute(point);
                        };
                        designCard.OnClose = () =>
                        {
                            OnClose();
                        };
                        designCard.CreateCard = (testInfor) =>
                        {
                            // The finished test goes to the preview card, which Save and
                            // DesignSave write out.
                            if (previewCard == null)
                                previewCard = new TestBoxPreview();
                            previewCard.Init(testInfor);
                            CreateCard(testInfor);
                        };
                        // Init runs on every switch to Design, not only when the card is created.
                        designCard.Init(_type);
                        this.Content = designCard;
                        break;
                    case AdvancedCardModel.Preview:
                        if (previewCard == null)
                            previewCard = new TestBoxPreview();
                        this.Content = previewCard;
                        break;
                    // RunTime shares the preview card instance, so anything loaded into it in
                    // Preview is still shown in RunTime, and the reverse.
                    case AdvancedCardModel.RunTime:
                        if (previewCard == null)
                            previewCard = new TestBoxPreview();
                        this.Content = previewCard;
                        break;
                }
            }
        }
        /// <summary>
        /// 随堂测试的模式
        /// </summary>
        private AdvancedCardModel _cardModel;

        /// <summary>
        /// 运行卡预览
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="sourcePath"></param>
        /// <returns></returns>
        public bool PreviewLoad(string xmlFile, string sourcePath)
        {
            try
            {
                // Returns true when no preview card exists yet, even though nothing was loaded;
                // only an exception from Init gives false.
                if (previewCard != null)
                {
                    previewCard.Init(xmlFile);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 加载设计卡
        /// </summary>
        public bool DesignLoad(string xmlFile, string sourcePath)
        {
            try
            {
                // designCard exists only after CardModel has been set to Design at least once.
                // Before that, the method returns true without loading anything.
                if (designCard != null)
                {
                    designCard.LoadXml(xmlFile);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 保存设计卡
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public string DesignSave(string savePath)
        {
            // Writes savePath\guid\guid.cxml with its images and returns the guid, as Save does.
            if (previewCard != null)
            {
                return previewCard.Sava(savePath, this.SaveID);
            }
            return string.Empty;
        }
    }
}
