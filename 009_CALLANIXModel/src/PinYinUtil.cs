/*
 * Holds one static delegate for comparing System.Web.UI.Pair values, shared by all PinYinUtil
 * code.
 */
using System;
using System.Web.UI;
namespace CALLANIX.Model
{
    public partial class PinYinUtil
    {
        /// <summary>
        /// Static fields start as null in C#, so check before invoking.
        /// </summary>
        private static Comparison<Pair> mycomparison;
    }
}
