/*
 * Three synthesis sources whose Description texts are read through EnumExtension.GetDescription.
 */
using System;
using System.ComponentModel;

namespace MelroFen.EngineService.Model;

[Serializable]
public enum TTSType
{
    [Description("云服务")]
    MSP,
    [Description("本地")]
    VIV,
    [Description("自动切换")]
    Auto
}
