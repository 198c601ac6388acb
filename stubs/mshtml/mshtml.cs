// Stand-in for the MSHTML interop assembly (Microsoft.mshtml, the COM types of Internet Explorer's
// HTML document). This is a stand-in, not the real library: it declares only the members that
// 037's SongCard calls, as plain interfaces; no browser document implements them here.
namespace mshtml
{
    public interface IHTMLStyle
    {
        string overflow { get; set; }

        string border { get; set; }
    }

    public interface IHTMLElement
    {
        IHTMLStyle style { get; }
    }

    public interface IHTMLEventObj
    {
        object returnValue { get; set; }
    }

    public interface IHTMLWindow2
    {
        IHTMLEventObj @event { get; }
    }

    public interface DispHTMLDocument
    {
        IHTMLElement documentElement { get; }

        IHTMLWindow2 parentWindow { get; }

        object onfocusin { get; set; }
    }

    public interface HTMLDocument : DispHTMLDocument
    {
    }
}
