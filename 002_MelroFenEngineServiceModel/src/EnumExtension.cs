/*
 * Adds GetDescription to every enum value. It finds the field whose name equals value.ToString()
 * and returns that field's DescriptionAttribute text, or the plain name when there is no
 * attribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace MelroFen.EngineService.Model;

public static class EnumExtension
{
    /// <summary>
    /// 获取枚举值取的描述
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string GetDescription(this Enum value)
    {
        FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
        // Values with no single matching field, such as (TTSType)7 or a combined flags value,
        // return their ToString() text, for example "7".
        if (fieldInfo == null) return value.ToString();

        var attribute = Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute))
            as DescriptionAttribute;

        return attribute != null ? attribute.Description : value.ToString();
    }
}
