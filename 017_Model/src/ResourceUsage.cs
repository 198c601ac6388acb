/*
 * Explicit values run from 0 to 11. Download through PersonalOffice continue implicitly at 12 to
 * 16 and are not keys of ResourceTypeMap.ReourcesUsageMap.
 */
namespace Model
{
    /// <summary>
    /// 资源的用途
    /// </summary>
    public enum ResourceUsage
    {
        Undefined = 0x0000,
        CardPackage = 0x0001,
        Card = 0x0002,
        TeachMaterial = 0x0003, // 教学素材
        Courseware = 0x0004,    // 课件
        EBook = 0x0005,         // 电子书
        VirExpriment = 0x0006,  // 虚拟实验
        TestQuestion = 0x0007,  // 试题
        TechingDesign = 0x0008, // 教学设计
        TemplateAndNote = 0x0009,
        ICP = 0x000A,
        Software = 0x000B,      // 软件
        Download,
        EduPage,
        Background,
        OpenSigle,
        PersonalOffice
    }
}
