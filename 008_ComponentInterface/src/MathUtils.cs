namespace ComponentInterface.Utils
{
    public static class MathUtils
    {
        public static int ParseInt(string value)
        {
            return ParseInt(value, 0);
        }

        /// <summary>
        /// The whole number in value, or defaultValue when value is not one.
        /// </summary>
        public static int ParseInt(string value, int defaultValue)
        {
            int result;
            return int.TryParse(value, out result) ? result : defaultValue;
        }
    }
}
