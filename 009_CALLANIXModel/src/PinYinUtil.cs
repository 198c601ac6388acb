using System;
using System.Web.UI;
namespace CALLANIX.Model
{
    public class PinYinUtil
    {
        /// <summary>
        /// Static, so one Pair comparison is shared by every caller.
        /// </summary>
        private static Comparison<Pair> mycomparison;
    }
}
