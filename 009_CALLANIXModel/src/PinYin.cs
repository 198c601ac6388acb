/*
 * Holds one syllable split into two string parts and an integer, each a plain get/set property
 * over its own field with no validation.
 */
namespace CALLANIX.Model
{
    /// <summary>
    /// 汉语拼音类
    /// </summary>
    public class PinYin
    {
        private string _sm;

        /// <summary>
        /// 声母
        /// </summary>
        public string Sm
        {
            get { return _sm; }
            set { _sm = value; }
        }
        private string _ym;

        /// <summary>
        /// 韵母
        /// </summary>
        public string Ym
        {
            get { return _ym; }
            set { _ym = value; }
        }
        /// <summary>
        /// Defaults to 0 when never set, while the two string parts default to null.
        /// </summary>
        private int _sd;

        /// <summary>
        /// 声调
        /// </summary>
        public int Sd
        {
            get { return _sd; }
            set { _sd = value; }
        }
    }
}
