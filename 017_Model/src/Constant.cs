/*
 * Holds one registry key path, rooted at HKEY_LOCAL_MACHINE, as a compile-time constant.
 */
using System;

namespace Model
{
    public static class Constant
    {
        /// <summary>
        /// 记录注册表位置
        /// </summary>
        public const String REGISTER_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\lorriRo Info TEK\bbt\2.0";
    }
}
