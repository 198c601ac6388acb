/*
 * Mostly matches ResourceType by number. However, Vector (7) equals ResourceType.Poem, and Other
 * (0x000E) has no ResourceType member, so numeric casts between the two misplace these.
 */
namespace Model.Resource
{
    public enum ResourceType20
    {
        Undefined = 0x0000,
        Text      = 0x0001,
        Image     = 0x0002,
        Video     = 0x0003,
        Audio     = 0x0004,
        Flash     = 0x0005,
        Document  = 0x0006,
        Vector    = 0x0007,
        Doc       = 0x0009,
        PPT       = 0x000A,
        Excel     = 0x000B,
        Pdf       = 0x000C,
        lorriRo      = 0x000D,
        EBookSlice = 0x000F,

        Package = 0x0008,               // 资源包
        Other     = 0x000E             // 其他
    }
}
