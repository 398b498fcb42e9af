using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// A WebBrowser that also reports the IE control's before-navigate and new-window events, with the
/// address, target frame and flags that the plain WebBrowser events leave out. A handler that sets
/// Cancel stops the navigation or the new window.
/// </summary>
public sealed class HtmlBrowser : WebBrowser
{
    private AxHost.ConnectionPointCookie cookie;
    private EventHandler<NewWindowEventArgs> newWindow;
    private EventHandler<NavigatingEventArgs> navigating;
    private EventHandler<NewWindowEventArgs> navigatingTarget;

    internal void AddNewWindowHandler(EventHandler<NewWindowEventArgs> handler)
    {
        this.newWindow += handler;
    }

    /// <summary>
    /// The handler gets the address as the state object.
    /// </summary>
    internal void AddNavigatingHandler(EventHandler<NavigatingEventArgs> handler)
    {
        this.navigating += handler;
    }

    /// <summary>
    /// The handler gets the address, the target frame and the navigation flags.
    /// </summary>
    internal void AddNavigatingHandler(EventHandler<NewWindowEventArgs> handler)
    {
        this.navigatingTarget += handler;
    }

    /// <summary>
    /// Connects to the IE control's event interface once the control exists.
    /// </summary>
    protected override void CreateSink()
    {
        base.CreateSink();
        this.cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, new EventSink(this), typeof(DWebBrowserEvents2));
    }

    protected override void DetachSink()
    {
        if (this.cookie != null)
        {
            this.cookie.Disconnect();
            this.cookie = null;
        }
        base.DetachSink();
    }

    private void OnBeforeNavigate(ref object url, object flags, object targetFrameName, ref bool cancel)
    {
        if (this.navigating != null)
        {
            NavigatingEventArgs args = new NavigatingEventArgs(ref url, ref cancel);
            this.navigating(this, args);
            cancel = args.Cancel;
        }
        if (this.navigatingTarget != null)
        {
            NewWindowEventArgs args = new NewWindowEventArgs(Convert.ToString(url), Convert.ToString(targetFrameName), (uint)Convert.ToInt32(flags));
            args.Cancel = cancel;
            this.navigatingTarget(this, args);
            cancel = args.Cancel;
        }
    }

    private void OnNewWindow(string url, uint flags, ref bool cancel)
    {
        if (this.newWindow != null)
        {
            NewWindowEventArgs args = new NewWindowEventArgs(url, null, flags);
            args.Cancel = cancel;
            this.newWindow(this, args);
            cancel = args.Cancel;
        }
    }

    /// <summary>
    /// The IE control's event interface, with the two events this browser reports.
    /// </summary>
    [ComImport]
    [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(250)]
        void BeforeNavigate2([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers, [In, Out] ref bool cancel);

        [DispId(273)]
        void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel, [In] uint flags, [In, MarshalAs(UnmanagedType.BStr)] string urlContext, [In, MarshalAs(UnmanagedType.BStr)] string url);
    }

    /// <summary>
    /// Receives the IE control's events and hands them to the browser.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class EventSink : StandardOleMarshalObject, DWebBrowserEvents2
    {
        private HtmlBrowser browser;

        internal EventSink(HtmlBrowser browser)
        {
            this.browser = browser;
        }

        public void BeforeNavigate2(object pDisp, ref object url, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel)
        {
            this.browser.OnBeforeNavigate(ref url, flags, targetFrameName, ref cancel);
        }

        public void NewWindow3(ref object ppDisp, ref bool cancel, uint flags, string urlContext, string url)
        {
            this.browser.OnNewWindow(url, flags, ref cancel);
        }
    }
}
