using System.Windows.Controls;
using System.Windows.Media;

namespace AdvancedCard.WordEval.Framework
{
    /// <summary>
    /// Hosts one element and renders its bitmaps with the given scaling mode.
    /// </summary>
    public class Rasterizeing : Decorator
    {
        public BitmapScalingMode BitmapScalingMode
        {
            get { return RenderOptions.GetBitmapScalingMode(this); }
            set { RenderOptions.SetBitmapScalingMode(this, value); }
        }
    }
}
