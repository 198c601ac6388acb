/*
 * Numbers the resource kinds. Values are explicit up to CUSTOMIZECARD (0x0033). The members after
 * it take implicit consecutive values: LocalDir is 0x0034, ApparatusLibrary 0x0035, and so on
 * through ZBP at 0x003A.
 */
namespace Model
{
    public enum ResourceType
    {
        Undefined = 0x0000,
        Package = 0x0008,
        /// <summary>
        /// 0x03E7 lies above every other member.
        /// </summary>
        Other = 0x03E7,

        Text = 0x0001,
        Image = 0x0002,
        Video = 0x0003,
        Audio = 0x0004,
        Flash = 0x0005,
        WebPage = 0x0010,
        Zip = 0x0011,

        Document = 0x0006,
        Poem = 0x0007,
        Doc = 0x0009,
        PPT = 0x000A,
        Excel = 0x000B,
        Pdf = 0x000C,

        lorriRo = 0x000D,
        EBookSlice = 0x000F,
        Gallery = 0x0014,
        ClassTest = 0x0015,

        // 记录本内容
        Manuscript = 0x001E,
        TeachingPlan = 0x001F,
        ExamQuestion = 0x0020,
        Thesis = 0x0021,


        // EBook
        EBook = 0x0028,
        Pages = 0x0029,
        EBookRes = 0x002A,         // 电子书资源

        Rec_TeachingPlan = 0x002B,
        Rec_Material = 0x002C,
        Rec_Exercises = 0x002D,
        Rec_CourseWare = 0x002E,

        // 标准卡片 (v2)
        CARD = 0x0030,
        LESSON_MEMO = 0x0031,
        BASICCARD = 0x0032,
        CUSTOMIZECARD = 0x0033,

        /// <summary>
        /// Implicit from here on: each member is one more than the previous. Inserting a member
        /// above shifts all later values, and these have no entry in
        /// ResourceTypeMap.ResourceTypesMap.
        /// </summary>
        LocalDir,
        ApparatusLibrary,
        AssessmentResource,
        CaseCourseware,
        CoursewarePackage,
        Npp,
        ZBP
    }
}
