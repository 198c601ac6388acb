using System.Windows.Controls;

namespace AdvancedCard.CnWordEval
{
    public partial class WordCompare : UserControl
    {
        public WordCompare()
        {
            InitializeComponent();
        }
    }
}
