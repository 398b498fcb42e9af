using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shown when no licence could be read: the contact form (SubmissionControl, posting to the
/// products page the remote configuration names) under a title holding the licence id.
/// </summary>
internal sealed class FeedbackForm : Form
{
    private SubmissionControl submissionControl;

    internal FeedbackForm(string licenceId)
    {
        this.submissionControl = new SubmissionControl(ResourceLookup.ReadSectionSeven().Url);
        this.submissionControl.Dock = DockStyle.Fill;
        this.ClientSize = new Size(this.submissionControl.Width, this.submissionControl.Height);
        this.Controls.Add(this.submissionControl);
        this.Text = "Licence " + licenceId;
    }
}
