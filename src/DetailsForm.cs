/*
 * Runs a help window whose row of links switches the lower area between an embedded browser and
 * two form-filling controls, a Transmitter and a SubmissionControl. The constructor loads three
 * page descriptors, creates both controls hidden and opens the support tab. Each tab handler marks
 * its own link white, resets the other links to the form colour, then calls ShowPage or brings one
 * control to the front. ShowPage caches the support and versions pages in the temp folder for an
 * hour and falls back to an older copy when a download returns nothing.
 */
#region using...

using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

#endregion

sealed partial class DetailsForm
{
  string version = string.Empty;
  string program = string.Empty;

  public DetailsForm(string version, string program, EntryKind kind)
  {
    this.version = version;
    this.program = program;
    // The designer controls exist only after this call, so the text boxes can be filled only after
    // it.
    InitializeComponent();
    txtProgram.Text = program;
    txtVersion.Text = version;
    supportPage = ResourceLookup.ReadSectionFive();
    versionsPage = ResourceLookup.ReadSectionSix();
    productsPage = ResourceLookup.ReadSectionSeven();
    webBrowser1.IsWebBrowserContextMenuEnabled = false;

    // Both controls get the products page URL, so productsPage must be read before they are built.
    transmitter = new Transmitter(version, program, kind, productsPage.Url);
    transmitter.Dock = DockStyle.Fill;
    this.Controls.Add(transmitter);
    // The controls start hidden and are shown only by the products and news tabs, which is why
    // ShowPage hides them again.
    transmitter.Visible = false;

    submissionControl = new SubmissionControl(productsPage.Url);
    submissionControl.Dock = DockStyle.Fill;
    this.Controls.Add(submissionControl);
    submissionControl.Visible = false;

    // Opens the support tab at startup so the window never opens empty.
    linkSupport_LinkClicked(this, null);
    this.Controls.Remove(webBrowser1);
  }

  void linkSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
  {
    ShowPage(supportPage, StringTable.LookupString(130671141), true);
    linkSupport.BackColor = Color.White;
    linkVersions.BackColor = this.BackColor;
    linkProducts.BackColor = this.BackColor;
    linkMarketing.BackColor = this.BackColor;
    linkDownloadfiles.BackColor = this.BackColor;
  }

  void linkVersions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
  {
    ShowPage(versionsPage, StringTable.LookupString(130671572), true);
    linkSupport.BackColor = this.BackColor;
    linkVersions.BackColor = Color.White;
    linkProducts.BackColor = this.BackColor;
    linkMarketing.BackColor = this.BackColor;
    linkDownloadfiles.BackColor = this.BackColor;
  }

  void linkDownloadfiles_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
  {
    // Both sections are read again on each click, so changes to them take effect without reopening
    // the form.
    PageInfo noticePage = ResourceLookup.ReadSectionOne();
    PageInfo browserPage = ResourceLookup.ReadSectionTwo();
    // A browser page takes priority over the notice page; when neither has a URL the link is
    // disabled, so the user cannot click it again.
    if (!string.IsNullOrEmpty(browserPage.Url))
    {
      AutoCloseBrowserForm browserForm = new AutoCloseBrowserForm(version, program);
      browserForm.Show();
      return;
    }
    if (!string.IsNullOrEmpty(noticePage.Url))
    {
      UrlBrowserForm noticeForm = new UrlBrowserForm(noticePage.Url);
      noticeForm.Show();
      return;
    }
    linkDownloadfiles.Enabled = false;
  }

  void linkProducts_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
  {
    linkSupport.BackColor = this.BackColor;
    linkVersions.BackColor = this.BackColor;
    linkProducts.BackColor = Color.White;
    linkDownloadfiles.BackColor = this.BackColor;
    linkMarketing.BackColor = this.BackColor;
    // The tab is highlighted before this check, so a missing page still moves the highlight but
    // shows nothing new.
    if (productsPage == null || productsPage.Url == null)
    {
      return;
    }
    string url = productsPage.Url.ToLower();
    // The lowercased URL is tested against a suffix from the string table; a match shows the
    // Transmitter instead of a web page, and any other URL loads directly without the cache.
    if (url.EndsWith(StringTable.LookupString(130671556)))
    {
      transmitter.Visible = true;
      transmitter.BringToFront();
      webBrowser1.Visible = false;
      return;
    }
    ShowPage(productsPage, null, false);
  }

  void linkMarketing_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
  {
    linkSupport.BackColor = this.BackColor;
    linkVersions.BackColor = this.BackColor;
    linkProducts.BackColor = this.BackColor;
    linkDownloadfiles.BackColor = this.BackColor;
    linkMarketing.BackColor = Color.White;
    if (productsPage == null || productsPage.Url == null)
    {
      return;
    }
    string url = productsPage.Url.ToLower();
    // Unlike the products tab, a URL without this suffix changes nothing but the highlight, and
    // the current view stays.
    if (url.EndsWith(StringTable.LookupString(130671556)))
    {
      submissionControl.Visible = true;
      submissionControl.BringToFront();
      transmitter.Visible = false;
      webBrowser1.Visible = false;
    }
  }

  void linkInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
  {
    // Setting DialogResult closes the form when it was shown modally and hands OK to the caller.
    DialogResult = DialogResult.OK;
  }

  void ShowPage(PageInfo page, string cacheFileName, bool useCache)
  {
    // Prefixing the application version keeps each version's cached files apart; when
    // cacheFileName is null, as for the products tab, the name is just the version, but that path
    // is used only when useCache is true.
    cacheFileName = ClientTag.AppVersion.ToString() + cacheFileName;
    if (page == null)
    {
      return;
    }
    webBrowser1.Visible = true;
    webBrowser1.BringToFront();
    transmitter.Visible = false;
    submissionControl.Visible = false;

    if (!string.IsNullOrEmpty(page.Url))
    {
      if (useCache)
      {
        string cachePath = Path.GetTempPath();
        string content = null;
        cachePath = Path.Combine(cachePath, cacheFileName);
        // Downloads only when the file is missing or at least 60 minutes old: a copy written at
        // 10:00 is reused at 10:30 and fetched again at 11:00.
        if (!File.Exists(cachePath) || !(File.GetLastWriteTime(cachePath).AddMinutes(60d) > DateTime.Now))
        {
          content = WebDownloader.DownloadString(page.Url);
        }
        bool available = false;
        // A null or empty download keeps any existing file, even an old one; if no file exists
        // nothing is shown and the browser keeps its previous page.
        if (string.IsNullOrEmpty(content))
        {
          if (File.Exists(cachePath))
          {
            available = true;
          }
        }
        else
        {
          available = true;
          File.WriteAllText(cachePath, content);
        }
        if (available)
        {
          webBrowser1.Navigate(cachePath);
          return;
        }
      }
      else
      {
        webBrowser1.Navigate(page.Url);
      }
      return;
    }
    // FallbackUrl is used only when Url is empty.
    if (!string.IsNullOrEmpty(page.FallbackUrl))
    {
      webBrowser1.Navigate(page.FallbackUrl);
    }
  }
}
