// Stand-in for the browser's COM document interfaces (mshtml) that 025's exercise editor casts the
// web browser's DOM objects to: only the members it uses. No browser engine runs under Mono, so
// nothing here hands out such objects; the interfaces let the editor's code stand whole.
namespace mshtml
{
	public interface IHTMLDocument2
	{
		string designMode { get; set; }
	}

	public interface IHTMLImgElement
	{
		string src { get; set; }
	}
}
