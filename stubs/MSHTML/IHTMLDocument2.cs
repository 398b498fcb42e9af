// Stand-in for the MSHTML interop assembly, an outside library that no package registry serves.
// It declares the IE document interface with the COM identity that the WinForms WebBrowser's
// DomDocument answers to on Windows; the program calls none of its members.
using System.Runtime.InteropServices;

namespace MSHTML
{
    /// <summary>
    /// The IE document that HtmlDocument.DomDocument is cast to.
    /// </summary>
    [ComImport]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
    }
}
