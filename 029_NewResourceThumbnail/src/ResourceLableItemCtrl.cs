/*
 * A radio-button label that carries a view category and an id, showing the category object itself
 * as its content.
 */
using System.Windows.Controls;

namespace NewResourceThumbnail
{
    /// <summary>
    /// One category label of ResourcesLabelCtrl.
    /// </summary>
    public class ResourceLableItemCtrl : RadioButton
    {
        public ResourceLableItemCtrl(ViewCategory category, string id)
        {
            Category = category;
            ID = id;
            Content = category;
        }

        public ViewCategory Category { get; private set; }

        public string ID { get; private set; }
    }
}
