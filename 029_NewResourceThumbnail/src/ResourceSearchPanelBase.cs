/*
 * Base search panel whose virtual members do nothing unless overridden: each read of either drag
 * thumb returns a new Thumb, and InitEvent and QueryResource are empty.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;

namespace NewResourceThumbnail
{
    public class ResourceSearchPanelBase : ResourcePanelBase
    {
        public virtual Thumb DragHeader
        {
            get
            {
                return new Thumb();
            }
        }

        public virtual Thumb DragBottom
        {
            get
            {
                return new Thumb();
            }
        }

        /// <summary>
        /// Null until a subclass assigns it through the protected setter.
        /// </summary>
        public virtual ObservableCollection<string> Keywords
        {
            get;
            protected set;
        }

        public virtual void InitEvent()
        {

        }

        public virtual void QueryResource(string keyWords)
        {
        }
    }
}
