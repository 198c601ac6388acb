using System.Windows.Controls;

namespace AdvancedCard.WordEval
{
    public partial class WordCompare : UserControl
    {
        public WordCompare()
        {
            InitializeComponent();
        }
    }
}
