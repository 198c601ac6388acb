using System;

namespace Model
{
    /// <summary>
    /// 登录类型.
    /// </summary>
    [Flags]
    public enum LoginType
    {
        /// <summary>
        /// 没有定义
        /// </summary>
        Undefined = 0x0000,

        /// <summary>
        /// 单位
        /// </summary>
        School = 0x0001,

        /// <summary>
        /// 地区
        /// </summary>
        Regional = 0x0002,

        /// <summary>
        /// Bit values combine, so one login can hold several types, e.g. School | Cloud is 9.
        /// </summary>
        MileFen = 0x0004,


        /// <summary>
        /// 云
        /// </summary>
        Cloud = 0x0008
    }
}
