/*
 * Implements a fading top-most alert popup, a log file writer that keeps a fixed header and
 * rewrites everything after it, and a recorder that turns incoming tick records into one latest
 * line per title and writes them to per-group files. It also has a gate that pushes an account
 * flag into the logger and a form for editing two login/password pairs. In the recorder, the feed
 * handler and a background writer loop share the bucket dictionary under a lock on the recorder
 * instance. The writer loop runs until Shutdown sets the ShuttingDown state, and Configure must be
 * called first to start it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Media;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

/// <summary>
/// Borderless window that fades out and then closes. When chkClose is checked, it can send two
/// edited numbers to the main form as it closes.
/// </summary>
public sealed class AlertPopup : Form
{
    private IContainer components;
    /// <summary>
    /// Opacity is set from this value on every tick. WinForms clamps opacity above 1.0, so the
    /// first two ticks (1.1 and 1.0) still show the window fully. The fade then runs 0.9, 0.8 and
    /// so on until the value reaches zero, which takes about twelve seconds in total.
    /// </summary>
    private double fadeCount = 1.2;
    /// <summary>
    /// Makes the alert sound play only on the first timer tick, not on every tick.
    /// </summary>
    private bool hasPlayed;
    private bool isBuyEntry;
    private Label lblTitle;
    private Panel panel1;
    private Label lblMain;
    private Label lblBan;
    private TextBox txtTarget;
    private CheckBox chkClose;
    private Timer fadeTimer;
    private Label label1;
    private TextBox textBox2;
    private bool isAllOrNone;
    private string strAccount;
    private string strFut;
    private float tarVal;

    /// <summary>
    /// ask fills txtTarget and bid fills textBox2. isBuyEntry is tested after isAllOrNone, so its
    /// title wins when both flags are true.
    /// </summary>
    public AlertPopup(string acct, string fut, float ask, float bid, float ent, bool isAllOrNone, bool isBuyEntry)
    {
        this.InitializeComponent();
        this.isAllOrNone = isAllOrNone;
        this.isBuyEntry = isBuyEntry;
        this.tarVal = ent;
        this.strAccount = acct;
        this.strFut = fut;
        this.txtTarget.Text = ask.ToString();
        this.textBox2.Text = bid.ToString();
        if (isAllOrNone)
        {
            this.lblTitle.Text = StringTable.LookupString(130550997);
        }
        if (isBuyEntry)
        {
            this.lblTitle.Text = StringTable.LookupString(130550979);
        }
        this.lblMain.Text = acct + StringTable.LookupString(130551032) + ent.ToString();
        // The timer is created after InitializeComponent and before any handler is attached, so
        // fadeTimer is never null by the time a handler can run. Its interval of 1000 ms makes
        // each fade step last one second.
        this.fadeTimer = new Timer();
        this.fadeTimer.Interval = 0x3e8;
        this.fadeTimer.Tick += new EventHandler(this.onFade);
        this.fadeTimer.Start();
        base.TopLevel = true;
        base.TopMost = true;
        // Moving the mouse over the window or any child control calls the MouseEventArgs overload,
        // which restores full opacity. It does not restart a stopped timer.
        base.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.lblMain.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.lblTitle.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.panel1.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.chkClose.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.label1.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.lblBan.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.txtTarget.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.textBox2.MouseMove += new MouseEventHandler(this.onEnlightenment);
        this.panel1.MouseHover += new EventHandler(this.OnPanelHover);
        // Clicking the form, a label or the panel closes the popup at once. Clicking a text box
        // only stops the fade, so its value can be edited.
        base.MouseClick += new MouseEventHandler(this.onFade);
        this.lblMain.MouseClick += new MouseEventHandler(this.onFade);
        this.lblTitle.MouseClick += new MouseEventHandler(this.onFade);
        this.panel1.MouseClick += new MouseEventHandler(this.onFade);
        this.txtTarget.MouseClick += new MouseEventHandler(this.FadeStop);
        this.textBox2.MouseClick += new MouseEventHandler(this.FadeStop);
        this.ShowInTaskbar = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Stops the fade when a text box is clicked. The popup then stays open until it is clicked or
    /// chkClose is toggled.
    /// </summary>
    private void FadeStop(object sender, MouseEventArgs e)
    {
        if (this.fadeTimer != null)
        {
            this.fadeTimer.Stop();
        }
    }

    /// <summary>
    /// Layout code. The two text boxes and their labels start hidden and are shown only while
    /// chkClose is checked. chkClose.CheckedChanged is bound to the EventArgs overload of
    /// onEnlightenment.
    /// </summary>
    private void InitializeComponent()
    {
        this.lblTitle = new Label();
        this.panel1 = new Panel();
        this.label1 = new Label();
        this.textBox2 = new TextBox();
        this.lblBan = new Label();
        this.txtTarget = new TextBox();
        this.chkClose = new CheckBox();
        this.lblMain = new Label();
        this.panel1.SuspendLayout();
        base.SuspendLayout();
        this.lblTitle.BackColor = Color.SkyBlue;
        this.lblTitle.BorderStyle = BorderStyle.Fixed3D;
        this.lblTitle.Dock = DockStyle.Top;
        this.lblTitle.Font = new Font(StringTable.LookupString(130625288), 18f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.lblTitle.ForeColor = SystemColors.Highlight;
        this.lblTitle.Location = new Point(1, 1);
        this.lblTitle.Name = StringTable.LookupString(130551010);
        this.lblTitle.Size = new Size(0xec, 0x21);
        this.lblTitle.TabIndex = 0;
        this.lblTitle.Text = StringTable.LookupString(130550979);
        this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
        this.panel1.BackColor = SystemColors.Control;
        this.panel1.Controls.Add(this.label1);
        this.panel1.Controls.Add(this.textBox2);
        this.panel1.Controls.Add(this.lblBan);
        this.panel1.Controls.Add(this.txtTarget);
        this.panel1.Controls.Add(this.chkClose);
        this.panel1.Controls.Add(this.lblMain);
        this.panel1.Dock = DockStyle.Fill;
        this.panel1.ForeColor = Color.White;
        this.panel1.Location = new Point(1, 0x22);
        this.panel1.Name = StringTable.LookupString(130625387);
        this.panel1.Size = new Size(0xec, 80);
        this.panel1.TabIndex = 1;
        this.label1.AutoSize = true;
        this.label1.ForeColor = Color.Blue;
        this.label1.Location = new Point(80, 0x26);
        this.label1.Name = StringTable.LookupString(130550931);
        this.label1.Size = new Size(0x36, 13);
        this.label1.TabIndex = 6;
        this.label1.Text = StringTable.LookupString(130550925);
        this.label1.Visible = false;
        this.textBox2.Location = new Point(0x8d, 0x23);
        this.textBox2.Name = StringTable.LookupString(130550973);
        this.textBox2.Size = new Size(0x5c, 20);
        this.textBox2.TabIndex = 5;
        this.textBox2.Visible = false;
        this.textBox2.TextChanged += new EventHandler(this.textBox2_TextChanged);
        this.lblBan.AutoSize = true;
        this.lblBan.ForeColor = Color.Blue;
        this.lblBan.Location = new Point(80, 60);
        this.lblBan.Name = StringTable.LookupString(130550959);
        this.lblBan.Size = new Size(0x38, 13);
        this.lblBan.TabIndex = 4;
        this.lblBan.Text = StringTable.LookupString(130550874);
        this.lblBan.Visible = false;
        this.txtTarget.Location = new Point(0x8d, 0x39);
        this.txtTarget.Name = StringTable.LookupString(130550901);
        this.txtTarget.Size = new Size(0x5c, 20);
        this.txtTarget.TabIndex = 3;
        this.txtTarget.Visible = false;
        this.txtTarget.TextChanged += new EventHandler(this.OnTargetChanged);
        this.chkClose.AutoSize = true;
        this.chkClose.ForeColor = Color.Black;
        this.chkClose.Location = new Point(11, 40);
        this.chkClose.Name = StringTable.LookupString(130550886);
        this.chkClose.Size = new Size(0x3e, 0x11);
        this.chkClose.TabIndex = 2;
        this.chkClose.Text = StringTable.LookupString(130550806);
        this.chkClose.UseVisualStyleBackColor = true;
        this.chkClose.CheckedChanged += new EventHandler(this.onEnlightenment);
        this.lblMain.BackColor = SystemColors.Control;
        this.lblMain.Dock = DockStyle.Top;
        this.lblMain.Font = new Font(StringTable.LookupString(130625288), 12f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
        this.lblMain.ForeColor = Color.Crimson;
        this.lblMain.Location = new Point(0, 0);
        this.lblMain.Name = StringTable.LookupString(130550789);
        this.lblMain.Size = new Size(0xec, 0x21);
        this.lblMain.TabIndex = 1;
        this.lblMain.Text = StringTable.LookupString(130550794);
        this.lblMain.TextAlign = ContentAlignment.MiddleCenter;
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = SystemColors.ControlText;
        base.ClientSize = new Size(0xee, 0x73);
        base.Controls.Add(this.panel1);
        base.Controls.Add(this.lblTitle);
        this.ForeColor = Color.Black;
        base.FormBorderStyle = FormBorderStyle.None;
        base.Name = StringTable.LookupString(130550828);
        base.Padding = new Padding(1);
        this.Text = StringTable.LookupString(130550828);
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        base.ResumeLayout(false);
    }

    /// <summary>
    /// The argument has the compile-time type MouseEventArgs, so overload resolution picks the
    /// opacity-reset version rather than the checkbox version.
    /// </summary>
    private void OnPanelHover(object sender, EventArgs e)
    {
        this.onEnlightenment(sender, new MouseEventArgs(MouseButtons.None, 0, 1, 1, 1));
    }

    /// <summary>
    /// Runs when chkClose changes. Checking it shows the edit fields and stops the fade. Unchecking
    /// it hides them and restarts the timer from the current fadeCount, which is not reset here.
    /// </summary>
    private void onEnlightenment(object sender, EventArgs e)
    {
        if (this.chkClose.Checked)
        {
            this.label1.Visible = true;
            this.txtTarget.Visible = true;
            this.lblBan.Visible = true;
            this.textBox2.Visible = true;
            this.fadeTimer.Stop();
        }
        else
        {
            this.label1.Visible = false;
            this.txtTarget.Visible = false;
            this.lblBan.Visible = false;
            this.textBox2.Visible = false;
            this.fadeTimer.Start();
        }
    }

    /// <summary>
    /// Resets opacity to full. Setting fadeCount to 1.0 rather than 1.2 means the window fades
    /// visibly from the very next tick, so about ten more ticks close it.
    /// </summary>
    private void onEnlightenment(object sender, MouseEventArgs e)
    {
        this.Opacity = 1.0;
        this.fadeCount = 1.0;
    }

    /// <summary>
    /// Click handler. The timer is stopped before closing so that a pending tick cannot call
    /// closeAndFire a second time.
    /// </summary>
    private void onFade(object sender, MouseEventArgs e)
    {
        this.fadeTimer.Stop();
        this.closeAndFire();
        base.Close();
    }

    /// <summary>
    /// Timer tick. The first tick plays Hand when isAllOrNone is set and Exclamation otherwise.
    /// Each tick then lowers the opacity by 0.1, and the popup closes once fadeCount reaches zero
    /// or below.
    /// </summary>
    private void onFade(object sender, EventArgs e)
    {
        if (!this.hasPlayed)
        {
            this.hasPlayed = true;
            if (this.isAllOrNone)
            {
                SystemSounds.Hand.Play();
            }
            else
            {
                SystemSounds.Exclamation.Play();
            }
            this.hasPlayed = true;
        }
        this.fadeCount -= 0.1;
        this.Opacity = this.fadeCount;
        if (this.fadeCount <= 0.0)
        {
            this.fadeTimer.Stop();
            this.closeAndFire();
            base.Close();
        }
    }

    /// <summary>
    /// Sends data only while chkClose is checked. Both boxes must parse as float in the current
    /// culture; if either fails, nothing is sent. The payload order is account, instrument,
    /// txtTarget value, textBox2 value, with code -1.
    /// </summary>
    private void closeAndFire()
    {
        if (this.chkClose.Checked)
        {
            float num;
            float num2;
            if (!float.TryParse(this.txtTarget.Text, out num))
            {
                return;
            }
            if (!float.TryParse(this.textBox2.Text, out num2))
            {
                return;
            }
            object[] objArray1 = new object[] { this.strAccount, this.strFut, num, num2 };
            EventRouter.CallMainForm(EventKind.ContinueAlert, -1, this, objArray1);
        }
    }

    /// <summary>
    /// Any edit to the target value stops the fade, so the popup cannot close while the user is
    /// typing.
    /// </summary>
    private void OnTargetChanged(object sender, EventArgs e)
    {
        if (this.fadeTimer != null)
        {
            this.fadeTimer.Stop();
        }
    }

    /// <summary>
    /// Same as OnTargetChanged, but for the second value box.
    /// </summary>
    private void textBox2_TextChanged(object sender, EventArgs e)
    {
        if (this.fadeTimer != null)
        {
            this.fadeTimer.Stop();
        }
    }
}

/// <summary>
/// Keeps a file with a header line followed by a body that each write replaces. After any
/// non-append write, the file holds only the header and the latest set of lines.
/// </summary>
internal sealed class LogFileWriter2 : IDisposable
{
    private FileStream fStream;
    private StreamWriter sWriter;
    private long lastWritePosition;

    /// <summary>
    /// Creates the directory if needed and deletes any existing file. A failed delete is only
    /// logged: the file is still opened with OpenOrCreate and cut to zero length.
    /// </summary>
    internal LogFileWriter2(string directory, string filename)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130635874), new object[0]);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        filename = Path.Combine(directory, filename);
        try
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }
        catch (Exception exception)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130635802), exception);
        }
        // FileShare.ReadWrite lets other processes open the file while this writer holds it.
        this.fStream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        this.sWriter = new StreamWriter(this.fStream);
        this.fStream.SetLength(0L);
        this.sWriter.WriteLine(StringTable.LookupString(130635825));
        this.sWriter.Flush();
        this.fStream.Flush();
        // Marks where the header ends. Every default write truncates the file back to this point
        // before writing.
        this.lastWritePosition = this.fStream.Length;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130636282), new object[0]);
    }

    internal void WriteLines(IEnumerable<string> values)
    {
        this.WriteLinesAppend(values, false);
    }

    /// <summary>
    /// With startFromBeginning false, the file is cut back to the end of the header and the new
    /// lines are written there. For example, with a 20-byte header and 60 bytes of lines (length
    /// 80), the next call resets the length to 20 first. With true, the new lines are written at
    /// the current position, after the previous write.
    /// </summary>
    internal void WriteLinesAppend(IEnumerable<string> values, bool startFromBeginning)
    {
        // After Dispose has nulled the streams, writes are logged as errors instead of throwing.
        if ((this.fStream == null) || (this.sWriter == null))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130636178), new object[0]);
        }
        else
        {
            // Each call ends by flushing the StreamWriter, so its buffer is empty here. That makes
            // it correct to cut and reposition the underlying stream directly.
            if (!startFromBeginning)
            {
                this.fStream.SetLength(this.lastWritePosition);
                this.fStream.Seek(0L, SeekOrigin.End);
            }
            // All values are joined into one string, each followed by the separator from the
            // string table, and written in a single call.
            StringBuilder builder = new StringBuilder();
            foreach (string str in values)
            {
                builder.Append(str);
                builder.Append(StringTable.LookupString(130614810));
            }
            this.sWriter.Write(builder.ToString());
            this.sWriter.Flush();
            this.fStream.Flush();
        }
    }

    /// <summary>
    /// Locks on the instance. Closing the StreamWriter first flushes its buffer before the stream
    /// is disposed. Nulling both fields makes a second Dispose do nothing and makes later writes
    /// log an error.
    /// </summary>
    public void Dispose()
    {
        Monitor.Enter(this);
        try
        {
            if ((this.fStream != null) && (this.sWriter != null))
            {
                this.sWriter.Close();
                this.fStream.Dispose();
                this.fStream = null;
                this.sWriter = null;
            }
        }
        finally
        {
            Monitor.Exit(this);
        }
    }
}

/// <summary>
/// One output file per group. PendingLines holds the latest formatted line per upper-cased title,
/// and IsDirty tells the writer loop that the file should be rewritten.
/// </summary>
internal sealed class LogBucket
{
    internal Dictionary<string, string> PendingLines;
    internal LogFileWriter2 Writer;
    internal bool IsDirty;

    internal LogBucket(string dir, string file)
    {
        this.PendingLines = new Dictionary<string, string>();
        this.Writer = new LogFileWriter2(dir, file);
    }
}

/// <summary>
/// Records tick data to disk. Feed calls update in-memory buckets, and a background loop rewrites
/// each dirty bucket's file every 100 ms.
/// </summary>
internal sealed class TickRecorder : DataProviderBase
{
    private ThreadHost writerThread;
    private string outputDirectory;
    private ClientState state;
    private LogFileWriter2 headerWriter;
    private bool isOptionEnabled;
    private ManualResetEvent mre = new ManualResetEvent(false);
    private List<LineBatch> pendingBatches = new List<LineBatch>();
    private string fileName = StringTable.LookupString(130636217);
    private DateTime createdAt = DateTime.Now;
    /// <summary>
    /// Keyed by the upper-cased ShortTitle. It is read and changed only while holding the lock on
    /// this instance.
    /// </summary>
    private Dictionary<string, LogBucket> buckets = new Dictionary<string, LogBucket>();

    internal TickRecorder()
    {
        this.Configure();
    }

    /// <summary>
    /// Tick data is recorded only while the recorder is Running and in demo mode. ConfigChange
    /// reapplies settings and Dispose shuts the writer down. Every path returns null.
    /// </summary>
    public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        object obj2 = null;
        string format = StringTable.LookupString(130636124);
        switch (kind)
        {
            case EventKind.TickData:
                {
                    TickMessage message = data as TickMessage;
                    if (((this.state == ClientState.Running) && ClientTag.IsDemoMode) && (message != null))
                    {
                        if (this.state != ClientState.Running)
                        {
                            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130636047), new object[0]);
                        }
                        else
                        {
                            // This lock is shared with RunWriterLoop and Configure, so buckets and
                            // their lines are not changed while the loop is writing them.
                            Monitor.Enter(this);
                            try
                            {
                                foreach (TrackRecord record in message.GetItems())
                                {
                                    string instrumentID;
                                    // Records with a non-positive close or a negative average are
                                    // skipped.
                                    if ((record.CloseValue() <= 0f) || (record.AverageValue() < 0f))
                                    {
                                        continue;
                                    }
                                    // The first column is the instrument as the feed names it in
                                    // Notes, falling back to Title when a feed sets none.
                                    instrumentID = record.Notes();
                                    if (string.IsNullOrEmpty(instrumentID))
                                    {
                                        instrumentID = record.Title();
                                    }
                                    string str3 = format;
                                    // Column order: instrument, then the timestamp's date parts
                                    // down to the minute, then open, high, low, close and average.
                                    // Latest and weight are formatted with the string-table
                                    // format, and the short title comes last.
                                    object[] args = new object[] { instrumentID, record.Timestamp().Year, record.Timestamp().Month, record.Timestamp().Day, record.Timestamp().Hour, record.Timestamp().Minute, record.OpenValue(), record.HighValue(), record.LowValue(), record.CloseValue(), record.AverageValue(), record.LatestValue().ToString(StringTable.LookupString(130636078)), record.Weight().ToString(StringTable.LookupString(130636078)), record.ShortTitle() };
                                    string content = string.Format(str3, args);
                                    // A newer record with the same title, ignoring case, replaces
                                    // the older line. For example, "abc" and "ABC" under the same
                                    // ShortTitle end up as one line.
                                    string key = record.Title().ToUpper();
                                    string upper = record.ShortTitle().ToUpper();
                                    LogBucket container = null;
                                    if (this.buckets.ContainsKey(upper))
                                    {
                                        container = this.buckets[upper];
                                    }
                                    else
                                    {
                                        container = new LogBucket(this.outputDirectory, upper + StringTable.LookupString(130620658));
                                        this.buckets.Add(upper, container);
                                    }
                                    if (!container.PendingLines.ContainsKey(key))
                                    {
                                        container.PendingLines.Add(key, content);
                                    }
                                    else
                                    {
                                        container.PendingLines[key] = content;
                                    }
                                    // IsDirty is not cleared here or in the writer loop, so every
                                    // pass rewrites a bucket once it has been marked.
                                    container.IsDirty = true;
                                }
                            }
                            finally
                            {
                                Monitor.Exit(this);
                            }
                        }
                    }
                    return obj2;
                }
            case EventKind.Backfill:
                return obj2;

            case EventKind.ConfigChange:
                this.Configure();
                return obj2;

            case EventKind.Dispose:
                this.Shutdown();
                return obj2;
        }
        return obj2;
    }

    /// <summary>
    /// Reads the output directory and the option flag. A missing or nonexistent directory shuts the
    /// recorder down and leaves it UnInitialized. A valid directory restarts it: a new header
    /// writer truncates the header file, the state becomes Running, and a writer thread is started
    /// if none exists.
    /// </summary>
    private void Configure()
    {
        string levelLog = AccountProvider.GetStringD();
        this.isOptionEnabled = AccountProvider.GetFlagB();
        if (string.IsNullOrEmpty(levelLog) || !Directory.Exists(levelLog))
        {
            if (this.state == ClientState.Running)
            {
                this.Shutdown();
            }
            Monitor.Enter(this);
            try
            {
                this.headerWriter = null;
            }
            finally
            {
                Monitor.Exit(this);
            }
            this.state = ClientState.UnInitialized;
        }
        else
        {
            // A running recorder with an existing previous directory is shut down before being
            // reconfigured.
            if (((this.outputDirectory != null) && (this.outputDirectory.Length > 0)) && (Directory.Exists(this.outputDirectory) && (this.state == ClientState.Running)))
            {
                this.Shutdown();
            }
            Monitor.Enter(this);
            try
            {
                // When the directory changes, the old bucket files are closed and the buckets are
                // dropped, so the next ticks create new files in the new directory.
                if (this.outputDirectory != levelLog)
                {
                    foreach (LogBucket bucket in this.buckets.Values)
                    {
                        bucket.Writer.Dispose();
                    }
                    this.buckets.Clear();
                }
                this.outputDirectory = levelLog;
                this.headerWriter = new LogFileWriter2(this.outputDirectory, this.fileName);
                this.state = ClientState.Running;
                if (this.writerThread == null)
                {
                    this.writerThread = ThreadHost.Start(new ThreadHost.WorkerCallback(this.RunWriterLoop));
                }
                this.mre.Reset();
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// Loops until the state is ShuttingDown. Each pass locks the instance, rewrites every dirty
    /// bucket with its current lines, then sleeps 100 ms. Exceptions thrown during a pass are
    /// swallowed so the loop keeps running. Setting writerThread to null on exit is the signal that
    /// Shutdown waits for.
    /// </summary>
    private void RunWriterLoop()
    {
        try
        {
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130623641), new object[0]);
            this.mre.Set();
            Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130623650), new object[] { this.state });
            while (this.state != ClientState.ShuttingDown)
            {
                Monitor.Enter(this);
                try
                {
                    foreach (LogBucket container in this.buckets.Values)
                    {
                        if (container.IsDirty)
                        {
                            container.Writer.WriteLines(container.PendingLines.Values);
                        }
                    }
                }
                catch (Exception) { }
                finally
                {
                    Monitor.Exit(this);
                }
                Thread.Sleep(100);
            }
            this.writerThread = null;
        }
        catch (Exception exception)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130636497), exception);
        }
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130623995), new object[] { 0, this.state });
    }

    /// <summary>
    /// Only the first call does any work, because later calls see ShuttingDown already set. It
    /// checks about once a second for the writer thread to exit and gives up after 31 checks,
    /// roughly 31 seconds. It then disposes the header writer.
    /// </summary>
    public void Shutdown()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130623913), new object[0]);
        if (this.state != ClientState.ShuttingDown)
        {
            this.state = ClientState.ShuttingDown;
            int num = 0;
            while (this.writerThread != null)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130623816), new object[0]);
                this.mre.Set();
                this.state = ClientState.ShuttingDown;
                Thread.Sleep(0x3e8);
                num++;
                if (num > 30)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130623758), new object[0]);
                    break;
                }
            }
            if (this.headerWriter != null)
            {
                this.headerWriter.Dispose();
            }
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130624205), new object[0]);
        }
    }

    private sealed class LineBatch
    {
        internal int Counter;
        internal List<string> Lines;

        internal LineBatch()
        {
            this.Counter = 0;
            this.Lines = new List<string>();
        }
    }
}

/// <summary>
/// isEnabled is true until Refresh is called. Refresh copies the account flag into this field and
/// into the logger.
/// </summary>
internal sealed class FeatureGate
{
    private static bool isEnabled = true;

    public static void Refresh()
    {
        isEnabled = AccountProvider.GetFlagA();
        Logger.SetEnabled(isEnabled);
    }
}

/// <summary>
/// Edits two login/password pairs stored through AccountProvider. The update button is shown only
/// when all four boxes are filled, or when the host reports the Save option.
/// </summary>
internal sealed class CredentialsForm2 : FormBase
{
    private IContainer components;
    private Button btnUpdate;
    private Label lblTitle;
    private GroupBox groupBox1;
    private Label label3;
    private TextBox txtPasswordA;
    private Label label1;
    private TextBox txtLoginA;
    private Label label5;
    private GroupBox groupBox2;
    private TextBox textBox1;
    private Label label2;
    private TextBox textBox2;
    private Label label4;
    private Label label6;
    private Label lblInfo;
    private IWatchlistHost controller;

    internal CredentialsForm2(IWatchlistHost controller)
    {
        this.InitializeComponent();
        this.controller = controller;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Layout code. Both password boxes mask input with '*', btnUpdate starts hidden, and all four
    /// text boxes are wired to the validation handlers.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnUpdate = new Button();
        this.lblTitle = new Label();
        this.groupBox1 = new GroupBox();
        this.txtPasswordA = new TextBox();
        this.label1 = new Label();
        this.txtLoginA = new TextBox();
        this.label5 = new Label();
        this.label3 = new Label();
        this.groupBox2 = new GroupBox();
        this.textBox1 = new TextBox();
        this.label2 = new Label();
        this.textBox2 = new TextBox();
        this.label4 = new Label();
        this.label6 = new Label();
        this.lblInfo = new Label();
        this.groupBox1.SuspendLayout();
        this.groupBox2.SuspendLayout();
        base.SuspendLayout();
        this.btnUpdate.Location = new Point(0x14b, 5);
        this.btnUpdate.Name = StringTable.LookupString(130636541);
        this.btnUpdate.Size = new Size(0x4b, 0x17);
        this.btnUpdate.TabIndex = 1;
        this.btnUpdate.Text = StringTable.LookupString(130636515);
        this.btnUpdate.UseVisualStyleBackColor = true;
        this.btnUpdate.Visible = false;
        this.btnUpdate.Click += new EventHandler(this.onUpdateClick);
        this.lblTitle.AutoSize = true;
        this.lblTitle.Font = new Font(StringTable.LookupString(130625288), 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.lblTitle.Location = new Point(0x65, 3);
        this.lblTitle.Name = StringTable.LookupString(130622425);
        this.lblTitle.Size = new Size(0x8d, 0x19);
        this.lblTitle.TabIndex = 0;
        this.lblTitle.Text = StringTable.LookupString(130636432);
        this.groupBox1.Controls.Add(this.txtPasswordA);
        this.groupBox1.Controls.Add(this.label1);
        this.groupBox1.Controls.Add(this.txtLoginA);
        this.groupBox1.Controls.Add(this.label5);
        this.groupBox1.Controls.Add(this.label3);
        this.groupBox1.Location = new Point(12, 43);
        this.groupBox1.Name = StringTable.LookupString(130615294);
        this.groupBox1.Size = new Size(0x180, 0x4b);
        this.groupBox1.TabIndex = 0;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = StringTable.LookupString(130636428);
        this.txtPasswordA.Location = new Point(0x5e, 0x29);
        this.txtPasswordA.Name = StringTable.LookupString(130636472);
        this.txtPasswordA.PasswordChar = '*';
        this.txtPasswordA.Size = new Size(0xac, 20);
        this.txtPasswordA.TabIndex = 1;
        this.txtPasswordA.TextChanged += new EventHandler(this.txtPasswordA_TextChanged);
        this.label1.AutoSize = true;
        this.label1.Location = new Point(20, 0x2a);
        this.label1.Name = StringTable.LookupString(130615198);
        this.label1.Size = new Size(0x35, 13);
        this.label1.TabIndex = 0;
        this.label1.Text = StringTable.LookupString(130636375);
        this.txtLoginA.Location = new Point(0x5e, 0x12);
        this.txtLoginA.Name = StringTable.LookupString(130636356);
        this.txtLoginA.Size = new Size(0xac, 20);
        this.txtLoginA.TabIndex = 0;
        this.txtLoginA.TextChanged += new EventHandler(this.txtLoginA_TextChanged);
        this.label5.AutoSize = true;
        this.label5.Location = new Point(0x110, 0x15);
        this.label5.Name = StringTable.LookupString(130636400);
        this.label5.Size = new Size(0x5e, 13);
        this.label5.TabIndex = 0;
        this.label5.Text = StringTable.LookupString(130636391);
        this.label3.AutoSize = true;
        this.label3.Location = new Point(20, 0x13);
        this.label3.Name = StringTable.LookupString(130615258);
        this.label3.Size = new Size(0x21, 13);
        this.label3.TabIndex = 0;
        this.label3.Text = StringTable.LookupString(130625681);
        this.groupBox2.Controls.Add(this.textBox1);
        this.groupBox2.Controls.Add(this.label2);
        this.groupBox2.Controls.Add(this.textBox2);
        this.groupBox2.Controls.Add(this.label4);
        this.groupBox2.Controls.Add(this.label6);
        this.groupBox2.Location = new Point(12, 0x77);
        this.groupBox2.Name = StringTable.LookupString(130615095);
        this.groupBox2.Size = new Size(0x180, 0x4b);
        this.groupBox2.TabIndex = 1;
        this.groupBox2.TabStop = false;
        this.groupBox2.Text = StringTable.LookupString(130636319);
        this.textBox1.Location = new Point(0x5e, 0x29);
        this.textBox1.Name = StringTable.LookupString(130636298);
        this.textBox1.PasswordChar = '*';
        this.textBox1.Size = new Size(0xac, 20);
        this.textBox1.TabIndex = 1;
        this.textBox1.TextChanged += new EventHandler(this.textBox1_TextChanged);
        this.label2.AutoSize = true;
        this.label2.Location = new Point(20, 0x2a);
        this.label2.Name = StringTable.LookupString(130640515);
        this.label2.Size = new Size(0x35, 13);
        this.label2.TabIndex = 0;
        this.label2.Text = StringTable.LookupString(130636375);
        this.textBox2.Location = new Point(0x5e, 0x12);
        this.textBox2.Name = StringTable.LookupString(130636320);
        this.textBox2.Size = new Size(0xac, 20);
        this.textBox2.TabIndex = 0;
        this.textBox2.TextChanged += new EventHandler(this.txtLoginB_TextChanged);
        this.label4.AutoSize = true;
        this.label4.Location = new Point(0x110, 0x15);
        this.label4.Name = StringTable.LookupString(130636767);
        this.label4.Size = new Size(0x65, 13);
        this.label4.TabIndex = 0;
        this.label4.Text = StringTable.LookupString(130636738);
        this.label6.AutoSize = true;
        this.label6.Location = new Point(20, 0x13);
        this.label6.Name = StringTable.LookupString(130636773);
        this.label6.Size = new Size(0x21, 13);
        this.label6.TabIndex = 0;
        this.label6.Text = StringTable.LookupString(130625681);
        this.lblInfo.Location = new Point(12, 0xca);
        this.lblInfo.Name = StringTable.LookupString(130636776);
        this.lblInfo.Size = new Size(0x180, 0x39);
        this.lblInfo.TabIndex = 0;
        this.lblInfo.Text = StringTable.LookupString(130636703);
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(0xff, 0xc0, 0xff);
        base.Controls.Add(this.groupBox2);
        base.Controls.Add(this.groupBox1);
        base.Controls.Add(this.btnUpdate);
        base.Controls.Add(this.lblTitle);
        base.Controls.Add(this.lblInfo);
        base.Name = StringTable.LookupString(130636663);
        base.Size = new Size(410, 0x114);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    /// <summary>
    /// Logs the event kind before and after handling. Only UIInternal is handled; every other kind
    /// returns null.
    /// </summary>
    public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        object obj2 = null;
        string format = StringTable.LookupString(130636640);
        object[] args = new object[] { kind };
        Logger.WriteMessage(LogLevel.Debug, format, args);
        if (kind == EventKind.UIInternal)
        {
            obj2 = this.HandleUiCommand(code, data);
        }
        string message = StringTable.LookupString(130636559);
        object[] objArray2 = new object[] { kind };
        Logger.WriteMessage(LogLevel.Debug, message, objArray2);
        return obj2;
    }

    /// <summary>
    /// Only the Show action does anything; every other code is ignored and null is returned.
    /// </summary>
    private object HandleUiCommand(int code, object data)
    {
        object obj2 = null;
        ActionCode action = (ActionCode) code;
        if (action == ActionCode.Show)
        {
            this.OnShowCustomAccount();
        }
        return obj2;
    }

    /// <summary>
    /// Asks the host, with code 4, for its button list. If the list is null or empty, nothing is
    /// shown or filled in. Filling the boxes fires their TextChanged handlers whenever the text
    /// changes, so the final button visibility can follow ValidationLabel rather than the Save
    /// flag.
    /// </summary>
    private void OnShowCustomAccount()
    {
        List<ButtonFlag> list = null;
        object obj2 = this.controller.HandleFeedCommand(EventKind.UIInternal, 4, this, null);
        list = obj2 as List<ButtonFlag>;
        if ((list != null) && (list.Count != 0))
        {
            foreach (ButtonFlag type in list)
            {
                if (type == ButtonFlag.Save)
                {
                    this.btnUpdate.Visible = true;
                }
            }
            KeyValueEntry property = AccountProvider.GetSecondaryEntry();
            KeyValueEntry property2 = AccountProvider.GetPrimaryEntry();
            this.txtLoginA.Text = property2.Key;
            this.txtPasswordA.Text = property2.Value;
            this.textBox2.Text = property.Key;
            this.textBox1.Text = property.Value;
        }
    }

    /// <summary>
    /// Returns an empty string when all four boxes are filled. The second pair is checked last, so
    /// its message wins when both pairs are incomplete.
    /// </summary>
    private string ValidationLabel()
    {
        string str = string.Empty;
        if (string.IsNullOrEmpty(this.txtLoginA.Text) || string.IsNullOrEmpty(this.txtPasswordA.Text))
        {
            str = StringTable.LookupString(130637013);
        }
        if (string.IsNullOrEmpty(this.textBox2.Text) || string.IsNullOrEmpty(this.textBox1.Text))
        {
            str = StringTable.LookupString(130637047);
        }
        return str;
    }

    /// <summary>
    /// Saves the primary pair, then the secondary pair, then notifies the host with code 0. A
    /// validation message blocks the save.
    /// </summary>
    private void onUpdateClick(object sender, EventArgs e)
    {
        string str = this.ValidationLabel();
        if (!string.IsNullOrEmpty(str))
        {
            MessageBox.Show(str);
        }
        else
        {
            KeyValueEntry property = new KeyValueEntry(this.textBox2.Text, this.textBox1.Text);
            KeyValueEntry property2 = new KeyValueEntry(this.txtLoginA.Text, this.txtPasswordA.Text);
            AccountProvider.SavePrimaryEntry(property2);
            AccountProvider.SaveSecondaryEntry(property);
            this.controller.HandleFeedCommand(EventKind.UIInternal, 0, this, null);
        }
    }

    /// <summary>
    /// Shows the update button only when all four boxes are non-empty. The other three TextChanged
    /// handlers apply the same rule.
    /// </summary>
    private void txtLoginA_TextChanged(object sender, EventArgs e)
    {
        string str = this.ValidationLabel();
        if (string.IsNullOrEmpty(str))
        {
            this.btnUpdate.Visible = true;
        }
        else
        {
            this.btnUpdate.Visible = false;
        }
    }

    private void txtPasswordA_TextChanged(object sender, EventArgs e)
    {
        string str = this.ValidationLabel();
        if (string.IsNullOrEmpty(str))
        {
            this.btnUpdate.Visible = true;
        }
        else
        {
            this.btnUpdate.Visible = false;
        }
    }

    private void txtLoginB_TextChanged(object sender, EventArgs e)
    {
        string str = this.ValidationLabel();
        if (string.IsNullOrEmpty(str))
        {
            this.btnUpdate.Visible = true;
        }
        else
        {
            this.btnUpdate.Visible = false;
        }
    }

    private void textBox1_TextChanged(object sender, EventArgs e)
    {
        string str = this.ValidationLabel();
        if (string.IsNullOrEmpty(str))
        {
            this.btnUpdate.Visible = true;
        }
        else
        {
            this.btnUpdate.Visible = false;
        }
    }
}
