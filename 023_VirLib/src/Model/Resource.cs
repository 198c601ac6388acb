/*
 * Describes one courseware item as a set of string fields plus a single-file flag, and only the
 * thumbnail raises a change notification. Clone builds a new instance and copies each property
 * across one by one. Event subscribers are not carried over, so the copy starts with no listeners.
 */
using System;
using System.ComponentModel;

namespace VirLib.Model
{
    /// <summary>
    /// 课件实体
    /// </summary>
    public class Resource : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// 资源编号
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 课件名称
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 课件关键字
        /// </summary>
        public string Keyword { get; set; }
        /// <summary>
        /// 课件包名
        /// </summary>
        public string Package { get; set; }
        /// <summary>
        /// 课件学段
        /// </summary>
        public string Phase { get; set; }
        /// <summary>
        /// 课件学科
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// Begins as an empty string rather than null, so reading Thumbnail on a fresh instance
        /// gives an empty value.
        /// </summary>
        private string _thumbnail = string.Empty;
        /// <summary>
        /// 课件缩略图
        /// </summary>
        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                // The field is stored before the event fires so that handlers reading Thumbnail
                // see the new value. The event is raised even when the value is unchanged.
                _thumbnail = value;
                // The event is null while nobody has subscribed, so raising it without this check
                // would throw.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Thumbnail"));
                }
            }
         }
        /// <summary>
        /// 课件启动文件名
        /// </summary>
        public string StartFile { get; set; }
        /// <summary>
        /// 课件排序字段
        /// </summary>
        public string Sort { get; set; }
        /// <summary>
        /// 保留字段1，用来描述该课件的大小
        /// </summary>
        public string Reserver1 { get; set; }
        /// <summary>
        /// 保留字段2
        /// </summary>
        public string Reserver2 { get; set; }
        /// <summary>
        /// 课件是是单知识点还是综合课件
        /// </summary>
        public bool IsSingleFile { get; set; }

        /// <summary>
        /// Clone该课件对象的拷贝
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            Resource newResource = new Resource();
            newResource.Id = this.Id;
            newResource.IsSingleFile = this.IsSingleFile;
            newResource.Keyword = this.Keyword;
            newResource.Package = this.Package;
            newResource.Phase = this.Phase;
            newResource.Reserver1 = this.Reserver1;
            newResource.Reserver2 = this.Reserver2;
            newResource.Sort = this.Sort;
            newResource.StartFile = this.StartFile;
            newResource.Subject = this.Subject;
            // Going through the setter here raises PropertyChanged on the new object, but it has
            // no subscribers yet, so nothing is notified.
            newResource.Thumbnail = this.Thumbnail;
            newResource.Title = this.Title;
            return newResource;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
