// Stand-in for IE's MSHTML interop (mshtml): the interfaces and members that InitForm calls; only IE implements them.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        void writeln(params object[] psarray);
        IHTMLWindow2 parentWindow { get; }
        IHTMLElement body { get; }
    }

    public interface IHTMLWindow2
    {
        object execScript(string code, string language);
    }

    public interface IHTMLElement
    {
        IHTMLStyle style { get; }
    }

    public interface IHTMLStyle
    {
        string borderStyle { get; set; }
    }
}
