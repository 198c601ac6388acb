/*
 * Translates a ResourceUsage or ResourceType into a MivetroResourceType by dictionary lookup. With
 * the indexer, a key that is absent throws KeyNotFoundException; TryGetValue avoids this. For
 * example, ResourceTypesMap[ResourceType.PPT] gives Document, and
 * ResourceTypesMap[ResourceType.LocalDir] throws. Mapped values such as Media_Txt are written 0302
 * in their enum but are decimal 302, since C# has no octal literals. Both tables use collection
 * initializers, so a duplicate key makes the static initializer throw. After that, every use of
 * the class fails with TypeInitializationException.
 */
using System.Collections.Generic;
using System.Linq;

namespace Model
{
    /// <summary>
    /// Static lookup tables from local usage and resource type to the Mivetro type. They are shared
    /// by every caller.
    /// </summary>
    public class ResourceTypeMap
    {
        /// <summary>
        /// Does nothing. The tables are static and are used without an instance.
        /// </summary>
        public ResourceTypeMap()
        {

        }

        /// <summary>
        /// Keys cover ResourceUsage 0 through 11. Download through PersonalOffice (12 to 16) are
        /// absent, so indexing with them throws. TemplateAndNote, ICP and Software all map to
        /// Undefined, so an Undefined result does not show which usage went in. CardPackage gives
        /// VoiceApp_CardPackage, the same target as ResourceType.Package.
        /// </summary>
        public static Dictionary<ResourceUsage, MivetroResourceType> ReourcesUsageMap = new Dictionary<ResourceUsage, MivetroResourceType>()
        {
            {ResourceUsage.Undefined, MivetroResourceType.Undefined},
            {ResourceUsage.CardPackage,MivetroResourceType.VoiceApp_CardPackage},
            {ResourceUsage.Card,MivetroResourceType.VoiceApp_Card},
            {ResourceUsage.TeachMaterial,MivetroResourceType.Media},
            {ResourceUsage.Courseware,MivetroResourceType.CourseWare},
            {ResourceUsage.EBook,MivetroResourceType.EBook},
            {ResourceUsage.VirExpriment,MivetroResourceType.CourseWare_Experiment},
            {ResourceUsage.TestQuestion,MivetroResourceType.TestQuestion},
            {ResourceUsage.TechingDesign,MivetroResourceType.TechingDesign},
            {ResourceUsage.TemplateAndNote,MivetroResourceType.Undefined},
            {ResourceUsage.ICP,MivetroResourceType.Undefined},
            {ResourceUsage.Software,MivetroResourceType.Undefined}
        };

        /// <summary>
        /// This map is many-to-one. Doc, PPT, Excel, Pdf and Document all give Document (800), and
        /// Other gives Undefined, so it cannot be inverted by key. Every ResourceType value up to
        /// CUSTOMIZECARD is present.
        /// </summary>
        public static Dictionary<ResourceType, MivetroResourceType> ResourceTypesMap = new Dictionary<ResourceType, MivetroResourceType>()
        {
            {ResourceType.Undefined, MivetroResourceType.Undefined},
            {ResourceType.Package, MivetroResourceType.VoiceApp_CardPackage}, // 更改卡包的类型
            {ResourceType.lorriRo, MivetroResourceType.VoiceApp}, // 已解析
            {ResourceType.Other, MivetroResourceType.Undefined},
            {ResourceType.Text, MivetroResourceType.Media_Txt}, // 已解析
            {ResourceType.Image, MivetroResourceType.Media_Image},  // 已解析
            {ResourceType.Video, MivetroResourceType.Media_Video},  // 已解析
            {ResourceType.Audio, MivetroResourceType.Media_Audio},  // 已解析
            {ResourceType.Flash, MivetroResourceType.Media_Animaton},  // 已解析
            {ResourceType.WebPage, MivetroResourceType.Media_Webpage}, // 已解析
            {ResourceType.Zip, MivetroResourceType.Media_Zip}, // 已解析
            {ResourceType.Document, MivetroResourceType.Document}, // 已解析
            {ResourceType.Poem, MivetroResourceType.VoiceApp_Poem},
            {ResourceType.Doc, MivetroResourceType.Document}, // 已解析
            {ResourceType.PPT, MivetroResourceType.Document}, // 已解析
            {ResourceType.Excel, MivetroResourceType.Document}, // 已解析
            {ResourceType.Pdf, MivetroResourceType.Document}, // 已解析
            {ResourceType.EBookSlice, MivetroResourceType.VoiceApp_EBookSlice},
            {ResourceType.Gallery, MivetroResourceType.VoiceApp_Gallery},
            {ResourceType.ClassTest, MivetroResourceType.VocieApp_ClassTest},
            {ResourceType.Manuscript, MivetroResourceType.Document_Manuscript}, // 已解析
            {ResourceType.TeachingPlan, MivetroResourceType.TechingDesing_General}, // 已解析
            {ResourceType.ExamQuestion, MivetroResourceType.TestQuestion},
            {ResourceType.Thesis, MivetroResourceType.Document_Thesis}, // 已解析
            {ResourceType.EBook, MivetroResourceType.EBook_BBT},
            {ResourceType.Pages, MivetroResourceType.CourseWare_Page},
            {ResourceType.EBookRes, MivetroResourceType.CourseWare_BBTResource},
            {ResourceType.Rec_TeachingPlan, MivetroResourceType.TechingDesign},
            {ResourceType.Rec_Material, MivetroResourceType.Media},
            {ResourceType.Rec_Exercises, MivetroResourceType.TestQuestion},
            {ResourceType.Rec_CourseWare, MivetroResourceType.CourseWare},
            {ResourceType.CARD, MivetroResourceType.VoiceApp_Card},
            {ResourceType.LESSON_MEMO, MivetroResourceType.Document_Manuscript},
            {ResourceType.BASICCARD, MivetroResourceType.VoiceApp_Card},
            {ResourceType.CUSTOMIZECARD, MivetroResourceType.VoiceApp_Card}
        };
    }
}
