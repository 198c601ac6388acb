namespace AdvancedCard.ClassTest.Model
{
    /// <summary>
    /// Implicit values 0 to 2 follow declaration order; reordering renumbers them.
    /// </summary>
    public enum TestType
    {
        /// <summary>
        /// 文本测试
        /// </summary>
        TextTest,

        /// <summary>
        /// 图形测试
        /// </summary>
        PicTest,

        /// <summary>
        /// 图文配合测试
        /// </summary>
        PicTextTest
    }
}
