/*
 * Graphic quality levels, with Unkown as the default value, and single- or double-page display
 * modes.
 */
using ComponentInterface;

namespace EBookLib
{
    public enum GraphicQuality
    {
        Unkown,    //¾«È·
        HighQuality, //¸ßÖÊÁ¿
        LowQuality   //µÍÖÊÁ¿
    }
    
    public enum DisplayMode
    {
        SingleMode, //µ¥Ò³Ä£Ê½
        DoubleMode  //Ë«Ò³Ä£Ê½
    }
}
