/*
 * Collects the string keys of localization nodes, one per UI area or component, so that callers
 * share one spelling. The constant names and string values do not always match letter for letter.
 * Because these are const, their values are copied into calling assemblies at compile time, so
 * changing one means rebuilding those callers.
 */
namespace Model
{
    public static class LocalizationNode
    {
        public const string WHITHEBOARDAPP = "WhiteBoardApp";
        public const string TOOLBOX = "ToolBox";
        public const string ComponentBox = "ComponentBox";
        public const string PAGETHUMBNAIL = "PageThumbnail";
        public const string RESOURCEELEMENTCTRL = "ResourceElementCtl";
        public const string DESIGNERCANVAS = "DesignerCanvas";
        public const string SHARE = "Share";
        public const string RESOURCETHUMBNAILCTRL = "ResourceThumbnail";
        public const string SPELLCARD = "SpellCard";
        public const string CRICHTEXTEDITOR = "CRichTextEditor";
        public const string WORDSEARCH = "WordSearch";
        public const string OCXWINDOWAPP = "OcxWindowApp";
        public const string BOARDELEMENTCTRL = "BoardElementCtrl";
        public const string MESSAGEBOXTIP = "MessageBoxTip";
        public const string WEBCAMPLAYER = "WebcamPlayer";

        /// <summary>
        /// 所有电子书应用使用这一个节点
        /// </summary>
        public const string APPEBOOK = "lorriRo_EBookApp";
    }
}
