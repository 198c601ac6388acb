/*
 * A list button for BookMenu that holds one unit's name, display number, code, model object and
 * first-page index, and shows selection by toggling a rectangle named selectColor in its template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Media.Effects;

namespace CatalogThumbnail
{
    public class UnitItem : Button
    {
        static UnitItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UnitItem), new FrameworkPropertyMetadata(typeof(UnitItem)));
        }

        private string unitName = "Unit Name";
        public string UnitName
        {
            get { return unitName; }
            set { unitName = value; }
        }

        private string unitIndex = "1";
        public string UnitIndex
        {
            get { return unitIndex; }
            set { unitIndex = value; }
        }

        public static string currentPageIndex;

        private string unitCode = string.Empty;
        public string UnitCode { get { return unitCode; } set { unitCode = value; } }

        private Model.Unit _bookUnit;
        public Model.Unit BookUnit
        {
            get { return _bookUnit; }
            set { _bookUnit = value; }
        }

        private int pageIndex;
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        bool isSelect;
        public bool IsSelect
        {
            get
            {
                return isSelect;
            }
            // ApplyTemplate runs first so that FindName can find selectColor even on an item that
            // has not been laid out yet, because BookMenu sets the selection right after adding
            // items. Hidden keeps the rectangle's layout space, so the row size does not change.
            set
            {
                isSelect = value;
                this.ApplyTemplate();
                Rectangle selectColor = this.Template.FindName("selectColor", this) as Rectangle;
                if (value)
                {
                    selectColor.Visibility = Visibility.Visible;
                }
                else
                {
                    selectColor.Visibility = Visibility.Hidden;
                }

            }
        }
    }
}
