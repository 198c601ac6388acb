/*
 * Defines a directory tree node for a book, whose Children collection nests further nodes, plus
 * the extension-property pair used to attach typed values to a resource. A node raises
 * PropertyChanged only for Name, Children, PageCode and PageCodeEnd; the other properties change
 * silently, so bindings to them do not refresh. ResourceExtendInfo groups ExtendProperty entries
 * under one ExtendInfoType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Model
{
    [Serializable]
    public class BookDirectoryObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets the strings to empty and the collections to new empty ones. DirectoryPath is left
        /// null and DirectoryLevel starts at 0.
        /// </summary>
        public BookDirectoryObject()
        {
             _Children = new ObservableCollection<BookDirectoryObject>();
            Pages = new List<BookPage>();
            Code = string.Empty;
            Name = string.Empty;
            Hide = false;
            PageCode = string.Empty;
            PageCodeEnd = string.Empty;
        }
        private ObservableCollection<BookDirectoryObject> _Children = new ObservableCollection<BookDirectoryObject>();
       
        /// <summary>
        /// 目录层级
        /// </summary>
        public int DirectoryLevel
        {
            get;
            set;
        }
        /// <summary>
        /// 目录等级  例如1级目录 2级目录 3级目录等
        /// </summary>
        public string DirectoryPath
        {
            get;
            set;
        }
        /// <summary>
        /// 单元代码
        /// </summary>
        public string Code
        {
            get;
            set;
        }
        private string _Name;
        /// <summary>
        /// 目录名字
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Raises the event on every assignment, even when the value is unchanged.
                _Name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public bool Hide
        {
            get;
            set;
        }


        public ObservableCollection<BookDirectoryObject> Children
        {
            get
            {
                return _Children;
            }
            set
            {
                // Replacing the whole collection raises PropertyChanged; adding or removing items
                // only raises the collection's own CollectionChanged.
                _Children = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Children"));
                }
            }
        }


        /// <summary>
        /// Not observed: reassigning or editing this list raises no event.
        /// </summary>
        public List<BookPage> Pages
        {
            get;
            set;
        }


        /// <summary>
        /// 页图像
        /// </summary>
        private string _PageCode;

        public string PageCode
        {
            get
            {
                return _PageCode;
            }
            set
            {
                _PageCode = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PageCode"));
                }
            }
        }
       
        /// <summary>
        /// 结束页码
        /// </summary>
        private string _PageCodeEnd;
        /// <summary>
        /// Paired with PageCode, so the two hold the start and end page codes as plain strings.
        /// Nothing checks that the codes exist or are in order.
        /// </summary>
        public string PageCodeEnd
        {
            get
            {
                return _PageCodeEnd;
            }
            set
            {
                _PageCodeEnd = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PageCodeEnd"));
                }
            }

        }
        /// <summary>
        /// Null until something subscribes, which is why each setter tests it before raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }

    [Serializable]
    public class ResourceExtendInfo
    {
        /// <summary>
        /// Starts with an empty property list; ExtendInfoType keeps its enum default.
        /// </summary>
        public ResourceExtendInfo()
        {
            Properties = new List<ExtendProperty>();
        }

        public ExtendInfoType ExtendInfoType
        {
            get;
            set;
        }

        /// <summary>
        /// 属性集合
        /// </summary>
        public List<ExtendProperty> Properties
        {
            get;
            set;
        }
    }

    [Serializable]
    public class ExtendProperty
    {
        /// <summary>
        /// A new property is keyed Language until Key is set; Value starts null and may hold any
        /// object.
        /// </summary>
        private KeyProperty key = KeyProperty.Language;
        public ExtendProperty()
        {
           
        }
        /// <summary>
        /// 属性键
        /// </summary>
        public KeyProperty Key
        {
            get { return key; }
            set { key = value; }
        }
        private object value;
        /// <summary>
        /// 属性值
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
