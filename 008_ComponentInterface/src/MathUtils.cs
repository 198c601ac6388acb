namespace ComponentInterface.Utils
{
    public static class MathUtils
    {
        public static int ParseInt(string value)
        {
            return ParseInt(value, 0);
        }

        /// <summary>
        /// The number in value, its whole part when it has decimals (bounds are written as the
        /// doubles they hold, e.g. 426.666), or defaultValue when value is not a number.
        /// </summary>
        public static int ParseInt(string value, int defaultValue)
        {
            double result;
            return double.TryParse(value, out result) ? (int)result : defaultValue;
        }
    }
}
