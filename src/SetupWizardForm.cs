/*
 * A wizard dialog that shows one step control at a time in a panel and moves between steps on
 * commands sent to it. Steps are kept in a list with a one-based current index. The constructor
 * starts with a single AlertOptionsPanel, and a SetSteps command can replace the whole list. Next
 * and Back move the index and redisplay, and GetButtons reports the navigation buttons that fit
 * the position. Finish sets the dialog result, creates or clears storage depending on which step
 * types are listed, and may launch an installer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

public sealed partial class SetupWizardForm : Form, IWatchlistHost
{
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Ordered steps. currentStep counts from 1, so step n is steps[n - 1].
    /// </summary>
    private List<FormBase> steps = new List<FormBase>();
    private int currentStep = 1;
    private Panel stepPanel;

    public SetupWizardForm()
    {
        InitializeComponent();
        AlertOptionsPanel firstStep = new AlertOptionsPanel(this);
        this.steps.Add(firstStep);
        this.currentStep = 1;
        ShowStep(this.currentStep);
    }

    public object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        object obj2 = null;
        EventKind eventKind = kind;
        if (eventKind == EventKind.UIInternal)
        {
            // Only UIInternal events are handled; other kinds return null.
            obj2 = HandleAction(kind, code, sender, data);
        }
        return obj2;
    }

    public DispatchAsyncResult StartDataJob(AsyncCallback callback, object state, EventKind kind, int code, object sender, object data)
    {
        // Passes the same arguments on to EventRouter.BeginCall and returns the handle it gives
        // back.
        return EventRouter.BeginCall(this, callback, state, kind, code, sender, data);
    }

    private object HandleAction(EventKind kind, int code, object sender, object data)
    {
        ActionCode action = (ActionCode) code;
        object obj2 = null;
        switch (action)
        {
            case ActionCode.Next:
                // Next stops at the last step and Back at the first, which keeps the index within
                // 1 to Count.
                if (this.currentStep < this.steps.Count)
                {
                    this.currentStep++;
                    ShowStep(this.currentStep);
                }
                break;

            case ActionCode.Back:
                if (this.currentStep > 1)
                {
                    this.currentStep--;
                    ShowStep(this.currentStep);
                }
                break;

            // DialogResult is set to OK before the folder work and changed to Abort when that work
            // fails.
            case ActionCode.Finish:
                DialogResult = DialogResult.OK;
                AccountProvider.SetFlagF(true);
                bool hasAppStep = false;
                bool hasArchiveStep = false;
                bool hasLogStep = false;
                bool hasPathStep = false;
                // Scans the steps once to record which step types appear. Either of the first two
                // types counts as the application step.
                foreach (FormBase step in this.steps)
                {
                    SettingsForm4 settingsStep = step as SettingsForm4;
                    CredentialsForm2 updateStep = step as CredentialsForm2;
                    PathSetupPanel archiveStep = step as PathSetupPanel;
                    SetupForm logStep = step as SetupForm;
                    PathSetupForm2 pathStep = step as PathSetupForm2;
                    if (settingsStep != null || updateStep != null)
                    {
                        hasAppStep = true;
                    }
                    if (archiveStep != null)
                    {
                        hasArchiveStep = true;
                    }
                    if (logStep != null)
                    {
                        hasLogStep = true;
                    }
                    if (pathStep != null)
                    {
                        hasPathStep = true;
                    }
                }
                // For each step type present, its folders are created; for each absent one, the
                // matching stored value is cleared instead. Any exception stops the remaining work
                // and is reported.
                try
                {
                    if (hasAppStep)
                    {
                        StorageInitializer.CreateAppFolders();
                    }
                    else
                    {
                        AccountProvider.SaveTokenPair(string.Empty);
                    }
                    if (hasArchiveStep)
                    {
                        StorageInitializer.CreateArchiveFolders();
                        // Runs right after the archive folders are created. On an update start it
                        // exits the application.
                        this.LaunchInstaller();
                    }
                    else
                    {
                        AccountProvider.SetStringE(string.Empty);
                    }
                    if (hasLogStep)
                    {
                        StorageInitializer.CreateLogFolders();
                    }
                    else
                    {
                        AccountProvider.SetStringJ(string.Empty);
                    }
                    if (!hasPathStep)
                    {
                        AccountProvider.SetFlagL(false);
                    }
                }
                catch (Exception ex)
                {
                    DialogResult = DialogResult.Abort;
                    MessageBox.Show(ex.Message, StringTable.LookupString(130620167));
                }
                break;

            case ActionCode.SetSteps:
                // A null or non-list payload keeps the current steps. currentStep is not reset and
                // nothing is redisplayed.
                List<FormBase> list = data as List<FormBase>;
                if (list != null)
                {
                    this.steps = list;
                }
                break;

            case ActionCode.GetSteps:
                obj2 = this.steps;
                break;

            case ActionCode.GetButtons:
            {
                // Back appears when past the first step, Next while more steps remain, and Finish
                // on the last step. Example: three steps at step 3 give Back and Finish, and a
                // single step gives only Finish.
                List<ButtonFlag> list2 = new List<ButtonFlag>();
                if (this.currentStep > 1)
                {
                    list2.Add(ButtonFlag.Back);
                }
                if (this.steps.Count > this.currentStep)
                {
                    list2.Add(ButtonFlag.Next);
                }
                if (this.steps.Count == this.currentStep)
                {
                    list2.Add(ButtonFlag.Finish);
                }
                obj2 = list2;
                break;
            }
        }
        return obj2;
    }

    /// <summary>
    /// Reads this.currentStep rather than stepNumber; the calls in this class pass that same value.
    /// An index past the end of the list shows nothing.
    /// </summary>
    private void ShowStep(int stepNumber)
    {
        if (this.currentStep <= this.steps.Count)
        {
            FormBase step = this.steps[this.currentStep - 1];
            // Each step is sent UIInternal code 5 just before it is placed in the panel.
            step.HandleFeedCommand(EventKind.UIInternal, 5, this, null);
            // Earlier steps are removed without being disposed, so a step keeps its state when
            // navigated back to.
            while (this.stepPanel.Controls.Count > 0)
            {
                this.stepPanel.Controls.RemoveAt(0);
            }
            this.stepPanel.Controls.Add(step);
            step.Dock = DockStyle.Fill;
        }
    }

    /// <summary>
    /// Picks an executable in the install directory: the supplementary data installer with
    /// silent-install arguments on an update start, otherwise the update installer with no
    /// arguments. A missing file is skipped without a message. An update start still shows its
    /// notice first and exits the application afterwards.
    /// </summary>
    private void LaunchInstaller()
    {
        string str;
        str = IntegrityChecker.GetInstallDirectory();
        bool isUpdate = IntegrityChecker.IsUpdateStart();
        if (isUpdate)
        {
            string caption = "Main Execution Complete ...";
            string text = "Updated Installer Launching from " + str + ", this application will close.";
            MessageBox.Show(text, caption);
            str = Path.Combine(str, "Orbweaver_Suppl_Data.exe");
        }
        else
        {
            str = Path.Combine(str, "Orbweaver_Update_Installer.exe");
        }
        if (File.Exists(str))
        {
            if (isUpdate)
            {
                Process.Start(str, "/sp /verysilent /noicons /tasks=\"desktopicon\" /silent");
            }
            else
            {
                Process.Start(str);
            }
        }
        if (isUpdate)
        {
            Application.Exit();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.stepPanel = new Panel();
        this.SuspendLayout();
        this.stepPanel.Dock = DockStyle.Fill;
        this.stepPanel.Location = new System.Drawing.Point(0, 0);
        this.stepPanel.Name = "mContainerPanel";
        this.stepPanel.Size = new System.Drawing.Size(0x19e, 0x12e);
        this.stepPanel.TabIndex = 0;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(0x19e, 0x12e);
        this.Controls.Add(this.stepPanel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Name = "mMainForm";
        this.Text = "MapFile Downloader";
        this.ResumeLayout(false);
    }
}
