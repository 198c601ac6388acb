namespace IconUtil
{
    /// <summary>
    /// The icon kinds of item files. A card package is asked for under three names, so they share
    /// one value; Unknown is every extension not named here.
    /// </summary>
    public enum IconType
    {
        Unknown,
        CardPackage,
        Package = CardPackage,
        cardfile = CardPackage,
        WebPage,
        binaryfile,
        dllfile,
        fla,
        flvfile,
        killfile,
        swffile
    }

    public enum IconSize
    {
        Normal
    }
}
