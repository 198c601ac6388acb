/*
 * Data item for a selectable block: the name, ID and an arbitrary source object are plain fields,
 * while IsChecked is a dependency property defaulting to false, so bindings and styles see its
 * changes. The parameterless constructor leaves the three fields null.
 */
using System.Windows;
using Utils;

namespace NewResourceThumbnai
{
    public class BlockItem : DependencyObject
    {
        public BlockItem(string name,string id,object sourceData)
        {
            this.Name = name;
            this.ID = id;
            this.SourceData = sourceData;
        }

        public BlockItem()
        {
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _id;
        public string ID 
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// The default of false from UIPropertyMetadata applies until SetValue is called.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(BlockItem), new UIPropertyMetadata(false));

        private object _sourceData;
        public object SourceData
        {
            get { return _sourceData; }
            set { _sourceData = value; }
        }
    }
}
