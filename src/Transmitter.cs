using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Text;

public sealed partial class Transmitter
{
    /// <summary>
    /// The stored product type must be set before ApplyProductLayout, which reads it for product
    /// 66. Controls exist only after InitializeComponent, so field values are assigned after it.
    /// </summary>
    internal Transmitter(string strCustomerName, string strSerial, EntryKind productType, string strMailTo)
	{
		this.m_strMailTo = strMailTo;
		this.InitializeComponent();

		this.txtOwner.Text = strCustomerName;
		this.txtPayEmail.Text = strSerial;
		this.m_initProductType = productType;

		if ((productType & EntryKind.Yahoo) == EntryKind.Yahoo)
		{
			this.chkYahoo.Checked = true;
		}

		if ((productType & EntryKind.CurrencyDer) == EntryKind.CurrencyDer)
		{
			this.chkCurrencyDer.Checked = true;
		}

		if ((productType & EntryKind.Equity) == EntryKind.Equity)
		{
			this.chkYahoo.Checked = true;
		}

		if ((productType & EntryKind.Forex) == EntryKind.Forex)
		{
			this.chkEquity.Checked = true;
		}

		if ((productType & EntryKind.MCXDirect) == EntryKind.MCXDirect)
		{
			this.chkMCXDirect.Checked = true;
		}

		if ((productType & EntryKind.FnODirect) == EntryKind.FnODirect)
		{
			this.chkFnODirect.Checked = true;
		}

		if ((productType & EntryKind.NCDEXDirect) == EntryKind.NCDEXDirect)
		{
			this.chkNCDEXDirect.Checked = true;
		}

		if ((productType & EntryKind.EOD) == EntryKind.EOD)
		{
			this.chkEOD.Checked = true;
		}

		if ((productType & EntryKind.ComboType2) == EntryKind.ComboType2)
		{
			ChkCombo.Checked = true;
		}

		// Layout runs last and may hide boxes checked above. GetProductType ignores hidden boxes,
		// so those ticks are not sent.
		this.ApplyProductLayout();
	}

	private void ApplyProductLayout()
	{
		// Start with EOD and the terms controls hidden, then show them per product. The terms box
		// is required in GetErrorString only while it is visible.
		this.chkEOD.Visible = false;
		this.linkLblTOS.Visible = false;
		this.chkTOS.Visible = false;

		if (ClientTag.ProductId == 52 || ClientTag.ProductId == 6 || ClientTag.ProductId == 65 || ClientTag.ProductId == 66)
		{
			this.linkLblTOS.Visible = true;
			this.chkTOS.Visible = true;
		}

		if (ClientTag.ProductId == 65)
		{
			this.chkEOD.Visible = true;
			this.chkEOD.Location = new System.Drawing.Point(410, 77);
		}

		if (ClientTag.ProductId == 66)
		{
			// Product 66 uses the trial-type list instead of feed boxes. A trial licence starts
			// with EOD unticked, and index 1 preselects "HOUR".
			bool isTrial = (this.m_initProductType & EntryKind.Trial) == EntryKind.Trial;
			this.chkEOD.Visible = true;
			if (isTrial)
			{
				this.chkEOD.Checked = false;
			}

			this.chkFnODirect.Visible = false;
			this.chkMCXDirect.Visible = false;
			this.chkNCDEXDirect.Visible = false;
			this.chkCurrencyDer.Visible = false;
			this.chkYahoo.Visible = false;
			this.chkEquity.Visible = false;
			this.chkEOD.Location = new System.Drawing.Point(260, 65);
			this.cmbTrialType.Location = new System.Drawing.Point(133, 63);
			this.cmbTrialType.Visible = true;
			this.cmbTrialType.SelectedIndex = 1;
		}

		if (ClientTag.ProductId == 83)
		{
			this.chkFnODirect.Visible = false;
			this.chkMCXDirect.Visible = false;
			this.chkNCDEXDirect.Visible = false;
			this.chkCurrencyDer.Visible = false;
			this.chkYahoo.Visible = false;
			this.chkEquity.Visible = false;
			this.cmbTrialType.Visible = false;
			this.chkEOD.Visible = true;
			this.ChkCombo.Visible = true;
			this.chkCombo2.Visible = true;
			this.ChkCombo3.Visible = true;
			this.ChkReserved1.Visible = true;
			this.ChkCombo.Location = new System.Drawing.Point(132, 58);
			this.chkCombo2.Location = new System.Drawing.Point(220, 58);
			this.ChkCombo3.Location = new System.Drawing.Point(340, 58);
			this.chkEOD.Location = new System.Drawing.Point(132, 77);
			this.ChkReserved1.Location = new System.Drawing.Point(220, 77);
		}
	}

	private void txtOwner_TextChanged(object sender, System.EventArgs e)
	{
		
	}

	#region member variables
	private string m_strMailTo;
	private bool m_bSent;
	private EntryKind m_initProductType = EntryKind.Invalid;
	#endregion
	/// <summary>
	/// Label6 doubles as data. Its text is sent as field {6} and is used in the empty-key error
	/// message, so it must stay in step with the selected type.
	/// </summary>
	private void cmbAddProductKey_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		object o = this.cmbAddProductType.SelectedItem;
		if (o == null) 
		{
			return;
		}

		string item = o.ToString();

		if (string.Compare(item, "Victoria", true) == 0)
		{
			this.Label6.Text = "Update ID";
		}

		if (string.Compare(item, "Queensland", true) == 0)
		{
			this.Label6.Text = "License Number";

		}

		if (string.Compare(item, "New South Wales", true) == 0)
		{
			this.Label6.Text = "Add Prod Key";
		}
	} //handles control event

	/// <summary>
	/// Once a send has succeeded, further clicks only block for three seconds and send nothing.
	/// </summary>
	private void btnSendMessage_Click(object sender, System.EventArgs e)
	{
		if (this.m_bSent)
		{
			System.Threading.Thread.Sleep(3000);
			return;
		}

		// Validation runs first. The SelectedItem.ToString() calls below rely on it having
		// rejected empty selections.
		string strError = this.GetErrorString();
		if (strError != null)
		{
			System.Windows.Forms.MessageBox.Show(strError, "Message");
			return;
		}
		
		string strMessage = "MessageID=fox._hashidPayRecv&Owner={0}&Payer={1}&AddProdDetails={2}&AddProduct={3}&AddProdKey1={4}&AddCondition={5}&MailFrom={6}&Endpoint={7}&MailPassword={8}&MailTo={9}&Mailcc={10}&Message={11}";
		string strProductType = this.GetProductType();

		//optional string
		string mailMessage = this.txtEndpoint.Text;
		if (mailMessage == null)
		{
			mailMessage = string.Empty;
		}


		strMessage = strMessage.Replace("{0}", this.txtOwner.Text);
		strMessage = strMessage.Replace("{1}", this.txtPayEmail.Text);
		strMessage = strMessage.Replace("{2}", strProductType);
		strMessage = strMessage.Replace("{3}", this.cmbAddCondition.SelectedItem.ToString());
		strMessage = strMessage.Replace("{4}", this.txtAddProduct.Text);
		strMessage = strMessage.Replace("{5}", this.cmbAddProductType.SelectedItem.ToString());
		strMessage = strMessage.Replace("{6}", this.Label6.Text);
		strMessage = strMessage.Replace("{7}", this.txtAddProdKey1.Text);
		strMessage = strMessage.Replace("{8}", this.txtContractID.Text);
		strMessage = strMessage.Replace("{9}", this.txtMessage.Text);
		strMessage = strMessage.Replace("{10}", this.txtMailFrom.Text);
		
		strMessage = strMessage.Replace("{11}", mailMessage);
        // The check value is the final message length plus a fixed offset, hashed as decimal text.
        // For example, a 300-character message gives 67530052, and "67530052" is hashed. Any
        // change to strMessage must come before this line.
        int orgLen = strMessage.Length + 67529752;
        

		string enOrgLen = ValueEncoder.ComputeMd5Hex(orgLen.ToString());
		string rqst = string.Concat(this.m_strMailTo, "?MessageID=fox._hashgenslisenc&Serialnumber=", ClientTag.ProductId.ToString(), "&Left=", enOrgLen);

		// PostPayload returns null on any failure, and that case reaches the failure branch.
		string strResult = PostPayload(rqst, strMessage);
		if (!string.IsNullOrEmpty(strResult) && strResult.ToLower().IndexOf("exception") >= 0)
		{
			this.lblStatus.Text = "License Created and Message Sent";
			this.m_bSent = true;
		}    
		else 
		{
			this.lblStatus.Text = "Failed to send License Message " + strResult;
		}
	} //handles control event

	/// <summary>
	/// Collects every problem at once, one per line separated by CRLF. Returns null when all
	/// entries are valid.
	/// </summary>
	private string GetErrorString() 
	{
		string strError = null;

		if (string.IsNullOrEmpty(this.txtOwner.Text))
		{
			if (strError != null) 
			{
				strError += "\r\n";
			}

			strError += "Customer Name cannot be empty";
		}

		if (string.IsNullOrEmpty(this.txtPayEmail.Text))
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Payment Email cannot be empty";
		}

		if (string.IsNullOrEmpty(this.GetProductType()))
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Product Type cannot be empty";
		}

		if (this.cmbAddCondition.SelectedItem == null) 
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Additional Condition cannot be empty";
		}

		if (string.IsNullOrEmpty(this.txtAddProduct.Text))
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Additional Product cannot be empty";
		}

		if (this.cmbAddProductType.SelectedItem == null) 
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Additional Product Type cannot be empty";
		}

		if (string.IsNullOrEmpty(this.txtAddProdKey1.Text))
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError = strError + this.Label6.Text + " cannot be empty";
		}


		if (string.IsNullOrEmpty(this.txtContractID.Text))
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Contract ID cannot be empty";
		}

		if (string.IsNullOrEmpty(this.txtMessage.Text))
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Message cannot be empty";
		}

		if (string.IsNullOrEmpty(this.txtMailFrom.Text))
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Sender Mail ID cannot be empty";
		}

		if (!this.chkTOS.Checked && this.chkTOS.Visible)
		{
			if (strError != null)
			{
				strError += "\r\n";
			}

			strError += "Please Accept the Trems and Conditions";
		}

		return strError;
	}

	/// <summary>
	/// Only boxes that are both checked and visible count. Names are joined with ';' in this fixed
	/// order, e.g. "Spot7;MCXDirect;EOD". Returns null when nothing is selected, which
	/// GetErrorString reports as empty.
	/// </summary>
	private string GetProductType() 
	{
		string productType = null;

		if (this.chkYahoo.Checked && this.chkYahoo.Visible)
		{
			productType += productType == null ? "Spot7" : ";Spot7";
		}

		if (this.chkEquity.Checked && this.chkEquity.Visible)
		{
			productType += productType == null ? "FinancialSpot" : ";FinancialSpot";
		}

		if (this.chkMCXDirect.Checked && this.chkMCXDirect.Visible)
		{
			productType += productType == null ? "MCXDirect" : ";MCXDirect";
		}

		if (this.chkFnODirect.Checked && this.chkFnODirect.Visible)
		{
			productType += productType == null ? "FNODirect7" : ";FnODirect7";
		}

		if (this.chkNCDEXDirect.Checked && this.chkNCDEXDirect.Visible)
		{
			productType += productType == null ? "NCDEXDirect" : ";NCDEXDirect";
		}

		if (this.chkCurrencyDer.Checked && this.chkCurrencyDer.Visible)
		{
			productType += productType == null ? "CurrencyDer" : ";CurrencyDer";
		}

		if (this.chkEOD.Checked && this.chkEOD.Visible)
		{
			productType += productType == null? "EOD" : ";EOD";
		}

		if (ClientTag.ProductId == 66 && cmbTrialType.SelectedItem != null)
		{
			productType += productType == null? "" : ";Trial";
			productType += cmbTrialType.SelectedItem.ToString();
		}

		if (ChkCombo.Checked && ChkCombo.Visible)
		{
			productType += productType == null ? "COMBO" : ";COMBO";
		}

		if (chkCombo2.Checked && chkCombo2.Visible)
		{
			productType += productType == null ? "COMBOHFCM" : ";COMBOHFCM";
		}

		if (ChkCombo3.Checked && ChkCombo3.Visible)
		{
			productType += productType == null ? "RELIANCE" : ";RELIANCE";
		}

		if (ChkReserved1.Checked && ChkReserved1.Visible)
		{
			productType += productType == null ? "DE-JOD-EXP-ONLY-READ" : ";DE-JOD-EXP-ONLY-READ";
		}

		return productType;		
	}

    /// <summary>
    /// The body is Base64 of the ASCII bytes, so characters outside ASCII arrive as '?'. Base64
    /// output is all ASCII, so the character count equals the byte count given as ContentLength; 3
    /// input bytes give 4 characters.
    /// </summary>
    public static string PostPayload(string endpoint, string message)
    {
        try
        {
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(message);
            message = System.Convert.ToBase64String(buffer);
            System.Net.HttpWebRequest oWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(endpoint);
            oWebRequest.Method = "POST";
            oWebRequest.ContentType = "application/x-www-form-urlencoded";
            oWebRequest.ContentLength = message.Length;
            System.IO.Stream oWebStream =
            oWebRequest.GetRequestStream();

            System.IO.StreamWriter oStreamWriter
            = new System.IO.StreamWriter(oWebStream);
            oStreamWriter.Write(message);
            oStreamWriter.Flush();
            oStreamWriter.Close();

            System.Net.HttpWebResponse oWebResponse = (System.Net.HttpWebResponse)oWebRequest.GetResponse();
            System.IO.StreamReader oStreamReader =
            new System.IO.StreamReader(oWebResponse.GetResponseStream());
            string sResult = oStreamReader.ReadToEnd();
            return sResult;

        }
        catch (System.Exception)
        {
            // Any exception, including network or HTTP errors, is reported to the caller as null.
            return null;
        }
    }

    private void linkLblTOS_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // With no terms address configured, the click does nothing.
        PageInfo cfg = ResourceLookup.ReadSectionFour();
        if (string.IsNullOrEmpty(cfg.Url))
        {
            return;
        }
        InfoWindow terms = new InfoWindow(cfg.Url);
        terms.Show();
       
    } //handles control event
}
