/*
 * Hosts a web page inside a tab, can fill one form field with a joined list of values and submit
 * it, and closes the tab when the page reaches a matching address or a Close command arrives.
 * FormSubmitBrowser navigates its embedded WebBrowser on construction and watches
 * DocumentCompleted for the closing address, and CloseTab removes its enclosing TabPage2 from the
 * FATabStrip at most once. Tick holds a title, category, time and layout numbers;
 * DispatchAsyncResult carries an action, attempt count and two arguments through an asynchronous
 * call; MonthConverter maps three-letter codes from StringTable to the numbers 1 to 12 and back.
 */
using FarsiLibrary.Win;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

sealed class FormSubmitBrowser : FormBase
{
    private bool submitted;
    private IWatchlistHost host;
    private List<string> values;
    private string url;
    /// <summary>
    /// Set only by CloseTab, once the tab page has been found, so later close requests do nothing.
    /// </summary>
    private bool closed;
    private IContainer components;
    private WebBrowser browser;

    public FormSubmitBrowser(IWatchlistHost host, List<string> values, string url)
    {
        this.host = host;
        this.values = values;
        this.url = url;
        this.InitializeComponent();
        this.browser.Navigate(this.url);
        this.browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.OnDocumentCompleted);
    }

    /// <summary>
    /// Only EventKind.Close does anything, by closing the tab; every other kind is just logged on
    /// entry and exit. The result is never assigned, so this always returns null.
    /// </summary>
    public override object HandleFeedCommand(EventKind eventKind, int id, object firstArgument, object secondArgument)
    {
        object result = null;
        string enterMessage = StringTable.LookupString(130596392);
        Logger.WriteMessage(LogLevel.Debug, enterMessage, new object[] { eventKind });
        if (eventKind == EventKind.Close)
        {
            this.CloseTab();
        }
        string exitMessage = StringTable.LookupString(130596861);
        Logger.WriteMessage(LogLevel.Debug, exitMessage, new object[] { eventKind });
        return result;
    }

    /// <summary>
    /// Runs after each page load. The current URL is lowercased but the looked-up strings are not,
    /// so a looked-up string matches only if it is lowercase itself. A URL containing the first
    /// string returns early, before the second is tested, so the tab stays open even if that URL
    /// also contains the second.
    /// </summary>
    private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
        string currentUrl = this.browser.Url.ToString();
        if (currentUrl.ToLower().IndexOf(StringTable.LookupString(130596737)) >= 0)
        {
            return;
        }
        if (currentUrl.ToLower().IndexOf(StringTable.LookupString(130596696)) >= 0)
        {
            this.CloseTab();
        }
    }

    /// <summary>
    /// Locking on the form and checking closed makes repeated calls, from the Close command or page
    /// loads, remove the tab at most once. closed is set whenever the parent is a TabPage2, even if
    /// that page is not inside an FATabStrip. If the parent is not a TabPage2, nothing is removed
    /// and a later call tries again.
    /// </summary>
    private void CloseTab()
    {
        lock (this)
        {
            if (this.closed)
            {
                return;
            }
            TabPage2 tabPage = this.Parent as TabPage2;
            if (tabPage != null)
            {
                FATabStrip tabStrip = tabPage.Parent as FATabStrip;
                if (tabStrip != null)
                {
                    tabStrip.Items.Remove(tabPage);
                }
                this.closed = true;
            }
        }
    }

    /// <summary>
    /// Searches two tag kinds for a target field and a submit element; in each search the last
    /// match wins. The submit element matches by an exact, case-sensitive attribute value or by a
    /// case-insensitive name. If either is missing, an error is logged and submitted stays false.
    /// </summary>
    private void SubmitForm()
    {
        HtmlElement inputElement = null;
        HtmlElement submitElement = null;
        HtmlElementCollection elementsByTagName = this.browser.Document.GetElementsByTagName(StringTable.LookupString(130596713));
        if (elementsByTagName != null)
        {
            foreach (HtmlElement element in elementsByTagName)
            {
                if (string.Compare(element.Name, StringTable.LookupString(130614369), true) == 0)
                {
                    inputElement = element;
                }
            }
        }
        elementsByTagName = this.browser.Document.GetElementsByTagName(StringTable.LookupString(130596492));
        foreach (HtmlElement element in elementsByTagName)
        {
            if (string.Compare(element.GetAttribute(StringTable.LookupString(130627472)), StringTable.LookupString(130596638)) == 0 || string.Compare(element.Name, StringTable.LookupString(130596638), true) == 0)
            {
                submitElement = element;
            }
        }
        if (inputElement == null || submitElement == null)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130596619), new object[0]);
            return;
        }
        // Joins values with a looked-up separator. Leading empty values are dropped because text
        // is still empty: ["", "a", "b"] gives a, separator, b. A later empty value is kept: ["a",
        // "", "b"] gives a, separator, separator, b. An empty list leaves text null.
        string text = null;
        foreach (string value in this.values)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = value;
            }
            else
            {
                text = text + StringTable.LookupString(130638743) + value;
            }
        }
        // Writes the joined text into the same attribute that was used above to recognise the
        // submit element, then invokes a member on the submit element to send the form.
        inputElement.SetAttribute(StringTable.LookupString(130627472), text);
        submitElement.InvokeMember(StringTable.LookupString(130565306));
        this.submitted = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The browser fills the form. SuspendLayout and ResumeLayout(false) set the docking and 447 by
    /// 329 size in one batch, without an immediate layout pass.
    /// </summary>
    private void InitializeComponent()
    {
        this.browser = new WebBrowser();
        base.SuspendLayout();
        this.browser.Dock = DockStyle.Fill;
        this.browser.Location = new Point(0, 0);
        this.browser.MinimumSize = new Size(20, 20);
        this.browser.Name = StringTable.LookupString(130653862);
        this.browser.Size = new Size(447, 329);
        this.browser.TabIndex = 0;
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.browser);
        base.Name = StringTable.LookupString(130596465);
        base.Size = new Size(447, 329);
        base.ResumeLayout(false);
    }
}

class Tick
{
    public string title;
    public string category;
    public DateTime timestamp;
    /// <summary>
    /// These layout values stay -1 when the parameterless constructor is used; the other
    /// constructor sets all nine fields.
    /// </summary>
    public float left = -1f;
    public float top = -1f;
    public float width = -1f;
    public float height = -1f;
    public float minWidth = -1f;
    public float minHeight = -1f;

    internal Tick()
    {
    }

    internal Tick(string title, string category, DateTime timestamp, float left, float top, float width, float height, float minWidth, float minHeight)
    {
        this.title = title;
        this.category = category;
        this.timestamp = timestamp;
        this.left = left;
        this.top = top;
        this.width = width;
        this.height = height;
        this.minWidth = minWidth;
        this.minHeight = minHeight;
    }
}

/// <summary>
/// Pairs the callback and state passed to the AsyncResult base with the action, attempt number and
/// two arguments of one dispatched call. Only extraState can change after construction, through
/// SetExtraState.
/// </summary>
public sealed class DispatchAsyncResult : AsyncResult
{
    private EventKind action;
    private int attempt;
    private object firstArgument;
    private object secondArgument;
    private object extraState;

    internal DispatchAsyncResult(AsyncCallback callback, object state, EventKind action, int attempt, object firstArgument, object secondArgument) : base(callback, state)
    {
        this.action = action;
        this.attempt = attempt;
        this.firstArgument = firstArgument;
        this.secondArgument = secondArgument;
    }

    internal object GetExtraState()
    {
        return this.extraState;
    }

    internal void SetExtraState(object value)
    {
        this.extraState = value;
    }

    internal EventKind GetAction()
    {
        return this.action;
    }

    internal int GetAttempt()
    {
        return this.attempt;
    }

    internal object GetFirstArgument()
    {
        return this.firstArgument;
    }

    internal object GetSecondArgument()
    {
        return this.secondArgument;
    }
}

sealed class MonthConverter
{
    /// <summary>
    /// Built lazily on the first parse call, then reused; it maps each looked-up code to an index
    /// from 0 to 11.
    /// </summary>
    private static Dictionary<string, int> monthIndexes;

    public MonthConverter()
    {
    }

    /// <summary>
    /// Returns -1 for null or empty input, for text shorter than three characters after trimming,
    /// and for codes not in the table. Longer input is cut to its first three characters, so five
    /// letters are matched on the first three. The dictionary uses the default comparer, so the
    /// lookup is case-sensitive against the uppercased input. The switch adds one to the stored
    /// index: index 0 gives 1 and index 11 gives 12.
    /// </summary>
    internal static int ParseMonthAbbreviation(string value)
    {
        int result = -1;
        if (!string.IsNullOrEmpty(value))
        {
            value = value.Trim().ToUpper();
            if (value.Length >= 3)
            {
                if (value.Length > 3)
                {
                    value = value.Substring(0, 3);
                }
                if (MonthConverter.monthIndexes == null)
                {
                    Dictionary<string, int> dictionary = new Dictionary<string, int>(12);
                    dictionary.Add(StringTable.LookupString(130617410), 0);
                    dictionary.Add(StringTable.LookupString(130617460), 1);
                    dictionary.Add(StringTable.LookupString(130617470), 2);
                    dictionary.Add(StringTable.LookupString(130617440), 3);
                    dictionary.Add(StringTable.LookupString(130617450), 4);
                    dictionary.Add(StringTable.LookupString(130617372), 5);
                    dictionary.Add(StringTable.LookupString(130617350), 6);
                    dictionary.Add(StringTable.LookupString(130617352), 7);
                    dictionary.Add(StringTable.LookupString(130617394), 8);
                    dictionary.Add(StringTable.LookupString(130617380), 9);
                    dictionary.Add(StringTable.LookupString(130617390), 10);
                    dictionary.Add(StringTable.LookupString(130617808), 11);
                    MonthConverter.monthIndexes = dictionary;
                }
                int num;
                if (MonthConverter.monthIndexes.TryGetValue(value, out num))
                {
                    switch (num)
                    {
                        case 0:
                            result = 1;
                            break;
                        case 1:
                            result = 2;
                            break;
                        case 2:
                            result = 3;
                            break;
                        case 3:
                            result = 4;
                            break;
                        case 4:
                            result = 5;
                            break;
                        case 5:
                            result = 6;
                            break;
                        case 6:
                            result = 7;
                            break;
                        case 7:
                            result = 8;
                            break;
                        case 8:
                            result = 9;
                            break;
                        case 9:
                            result = 10;
                            break;
                        case 10:
                            result = 11;
                            break;
                        case 11:
                            result = 12;
                            break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Inverse of ParseMonthAbbreviation: month n returns the same looked-up string stored with
    /// index n - 1. Any value outside 1 to 12, including 0 and -1, returns null.
    /// </summary>
    internal static string FormatMonthAbbreviation(int month)
    {
        string result = null;
        switch (month)
        {
            case 1:
                result = StringTable.LookupString(130617410);
                break;
            case 2:
                result = StringTable.LookupString(130617460);
                break;
            case 3:
                result = StringTable.LookupString(130617470);
                break;
            case 4:
                result = StringTable.LookupString(130617440);
                break;
            case 5:
                result = StringTable.LookupString(130617450);
                break;
            case 6:
                result = StringTable.LookupString(130617372);
                break;
            case 7:
                result = StringTable.LookupString(130617350);
                break;
            case 8:
                result = StringTable.LookupString(130617352);
                break;
            case 9:
                result = StringTable.LookupString(130617394);
                break;
            case 10:
                result = StringTable.LookupString(130617380);
                break;
            case 11:
                result = StringTable.LookupString(130617390);
                break;
            case 12:
                result = StringTable.LookupString(130617808);
                break;
        }
        return result;
    }
}
