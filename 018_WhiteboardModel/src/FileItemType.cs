/*
 * Classifies file items: pages, card packages, cards, poems, Word/PPT/HTML documents, media, word
 * entries, archives, executables, software and other.
 */
namespace WhiteboardModel
{
    public enum FileItemType
    {
        Undefined,
        Page,
        StandardCardPackage,
        StandardCard,
        Poem,
        Doc,
        DocWord,
        DocPPT,
        DocHTML,
        Image,//图片
        Video,//视频
        Flash,//FLASH
        Audio,//音频
        WordInterpret,//词条
        Zip,
        Rar,
        Exe,
        Other,//其他
        Software//软件
    }
}
