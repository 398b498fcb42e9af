using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class Transmitter : System.Windows.Forms.UserControl
{
	#region Component Designer generated code
	//Overrides dispose to clean up the component list.

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if ((components != null))
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	private System.ComponentModel.IContainer components;

	private void InitializeComponent()
	{
            this.lblX = new System.Windows.Forms.Label();
            this.txtOwner = new System.Windows.Forms.TextBox();
            this.lblY = new System.Windows.Forms.Label();
            this.chkYahoo = new System.Windows.Forms.CheckBox();
            this.chkMCXDirect = new System.Windows.Forms.CheckBox();
            this.chkFnODirect = new System.Windows.Forms.CheckBox();
            this.chkNCDEXDirect = new System.Windows.Forms.CheckBox();
            this.Label4 = new System.Windows.Forms.Label();
            this.cmbAddProductType = new System.Windows.Forms.ComboBox();
            this.Label5 = new System.Windows.Forms.Label();
            this.txtAddProduct = new System.Windows.Forms.TextBox();
            this.txtAddProdKey1 = new System.Windows.Forms.TextBox();
            this.Label6 = new System.Windows.Forms.Label();
            this.Label7 = new System.Windows.Forms.Label();
            this.txtContractID = new System.Windows.Forms.TextBox();
            this.lblE = new System.Windows.Forms.Label();
            this.cmbAddCondition = new System.Windows.Forms.ComboBox();
            this.Label11 = new System.Windows.Forms.Label();
            this.txtPayEmail = new System.Windows.Forms.TextBox();
            this.btnSendMessage = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.txtEndpoint = new System.Windows.Forms.TextBox();
            this.Label12 = new System.Windows.Forms.Label();
            this.Label13 = new System.Windows.Forms.Label();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.Label14 = new System.Windows.Forms.Label();
            this.txtMailFrom = new System.Windows.Forms.TextBox();
            this.chkCurrencyDer = new System.Windows.Forms.CheckBox();
            this.linkLblTOS = new System.Windows.Forms.LinkLabel();
            this.chkTOS = new System.Windows.Forms.CheckBox();
            this.chkEOD = new System.Windows.Forms.CheckBox();
            this.cmbTrialType = new System.Windows.Forms.ComboBox();
            this.chkEquity = new System.Windows.Forms.CheckBox();
            this.ChkCombo = new System.Windows.Forms.CheckBox();
            this.chkCombo2 = new System.Windows.Forms.CheckBox();
            this.ChkCombo3 = new System.Windows.Forms.CheckBox();
            this.ChkReserved1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblX
            // 
            this.lblX.AutoSize = true;
            this.lblX.Location = new System.Drawing.Point(17, 11);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(32, 13);
            this.lblX.TabIndex = 0;
            this.lblX.Text = "Serial No/Email";
            // 
            // txtOwner
            // 
            this.txtOwner.Location = new System.Drawing.Point(133, 9);
            this.txtOwner.Name = "txtOwner";
            this.txtOwner.Size = new System.Drawing.Size(246, 20);
            this.txtOwner.TabIndex = 9;
            // 
            // lblY
            // 
            this.lblY.AutoSize = true;
            this.lblY.Location = new System.Drawing.Point(17, 64);
            this.lblY.Name = "lblY";
            this.lblY.Size = new System.Drawing.Size(55, 13);
            this.lblY.TabIndex = 0;
            this.lblY.Text = "Feeds";
            // 
            // chkYahoo
            // 
            this.chkYahoo.AutoSize = true;
            this.chkYahoo.Location = new System.Drawing.Point(132, 58);
            this.chkYahoo.Name = "chkYahoo";
            this.chkYahoo.Size = new System.Drawing.Size(55, 17);
            this.chkYahoo.TabIndex = 2;
            this.chkYahoo.Text = "Spot7";
            this.chkYahoo.UseVisualStyleBackColor = true;
            // 
            // chkMCXDirect
            // 
            this.chkMCXDirect.AutoSize = true;
            this.chkMCXDirect.Location = new System.Drawing.Point(230, 58);
            this.chkMCXDirect.Name = "chkMCXDirect";
            this.chkMCXDirect.Size = new System.Drawing.Size(77, 17);
            this.chkMCXDirect.TabIndex = 2;
            this.chkMCXDirect.Text = "MCXDirect";
            this.chkMCXDirect.UseVisualStyleBackColor = true;
            // 
            // chkFnODirect
            // 
            this.chkFnODirect.AutoSize = true;
            this.chkFnODirect.Location = new System.Drawing.Point(132, 77);
            this.chkFnODirect.Name = "chkFnODirect";
            this.chkFnODirect.Size = new System.Drawing.Size(98, 17);
            this.chkFnODirect.TabIndex = 2;
            this.chkFnODirect.Text = "F&O Direct 7";
            this.chkFnODirect.UseVisualStyleBackColor = true;
            // 
            // chkNCDEXDirect
            // 
            this.chkNCDEXDirect.AutoSize = true;
            this.chkNCDEXDirect.Location = new System.Drawing.Point(230, 77);
            this.chkNCDEXDirect.Name = "chkNCDEXDirect";
            this.chkNCDEXDirect.Size = new System.Drawing.Size(76, 17);
            this.chkNCDEXDirect.TabIndex = 2;
            this.chkNCDEXDirect.Text = "NCDEX Direct";
            this.chkNCDEXDirect.UseVisualStyleBackColor = true;
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(17, 149);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(78, 13);
            this.Label4.TabIndex = 0;
            this.Label4.Text = "Addl Product Details";
            // 
            // cmbAddProductType
            // 
            this.cmbAddProductType.FormattingEnabled = true;
            this.cmbAddProductType.Items.AddRange(new object[] {
            "New South Wales",
            "Queensland",
            "Victoria"});
            this.cmbAddProductType.Location = new System.Drawing.Point(133, 146);
            this.cmbAddProductType.Name = "cmbAddProductType";
            this.cmbAddProductType.Size = new System.Drawing.Size(246, 21);
            this.cmbAddProductType.TabIndex = 2;
            this.cmbAddProductType.SelectedIndexChanged += new System.EventHandler(this.cmbAddProductKey_SelectedIndexChanged);
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Location = new System.Drawing.Point(17, 125);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(70, 13);
            this.Label5.TabIndex = 0;
            this.Label5.Text = "Additional Product";
            // 
            // txtAddProduct
            // 
            this.txtAddProduct.Location = new System.Drawing.Point(133, 122);
            this.txtAddProduct.Name = "txtAddProduct";
            this.txtAddProduct.Size = new System.Drawing.Size(246, 20);
            this.txtAddProduct.TabIndex = 1;
            // 
            // txtAddProdKey1
            // 
            this.txtAddProdKey1.Location = new System.Drawing.Point(133, 172);
            this.txtAddProdKey1.Name = "txtAddProdKey1";
            this.txtAddProdKey1.Size = new System.Drawing.Size(246, 20);
            this.txtAddProdKey1.TabIndex = 3;
            // 
            // Label6
            // 
            this.Label6.AutoSize = true;
            this.Label6.Location = new System.Drawing.Point(17, 173);
            this.Label6.Name = "Label6";
            this.Label6.Size = new System.Drawing.Size(75, 13);
            this.Label6.TabIndex = 4;
            this.Label6.Text = "Add Prod Key";
            // 
            // Label7
            // 
            this.Label7.AutoSize = true;
            this.Label7.Location = new System.Drawing.Point(17, 199);
            this.Label7.Name = "Label7";
            this.Label7.Size = new System.Drawing.Size(88, 13);
            this.Label7.TabIndex = 6;
            this.Label7.Text = "Additional Condition";
            // 
            // txtContractID
            // 
            this.txtContractID.Location = new System.Drawing.Point(133, 198);
            this.txtContractID.Name = "txtContractID";
            this.txtContractID.Size = new System.Drawing.Size(246, 20);
            this.txtContractID.TabIndex = 4;
            // 
            // lblE
            // 
            this.lblE.AutoSize = true;
            this.lblE.Location = new System.Drawing.Point(17, 96);
            this.lblE.Name = "lblE";
            this.lblE.Size = new System.Drawing.Size(47, 13);
            this.lblE.TabIndex = 0;
            this.lblE.Text = "License";
            // 
            // cmbAddCondition
            // 
            this.cmbAddCondition.FormattingEnabled = true;
            this.cmbAddCondition.Items.AddRange(new object[] {
            "Normal",
            "Unlimited",
            "Trial",
            "Site Restricted"});
            this.cmbAddCondition.Location = new System.Drawing.Point(132, 95);
            this.cmbAddCondition.Name = "cmbAddCondition";
            this.cmbAddCondition.Size = new System.Drawing.Size(246, 21);
            this.cmbAddCondition.TabIndex = 0;
            // 
            // Label11
            // 
            this.Label11.AutoSize = true;
            this.Label11.Location = new System.Drawing.Point(17, 34);
            this.Label11.Name = "Label11";
            this.Label11.Size = new System.Drawing.Size(32, 13);
            this.Label11.TabIndex = 0;
            this.Label11.Text = "Email address";
            // 
            // txtPayEmail
            // 
            this.txtPayEmail.Location = new System.Drawing.Point(132, 32);
            this.txtPayEmail.Name = "txtPayEmail";
            this.txtPayEmail.Size = new System.Drawing.Size(246, 20);
            this.txtPayEmail.TabIndex = 10;
            this.txtPayEmail.TextChanged += new System.EventHandler(this.txtOwner_TextChanged);
            // 
            // btnSendMessage
            // 
            this.btnSendMessage.Location = new System.Drawing.Point(20, 377);
            this.btnSendMessage.Name = "btnSendMessage";
            this.btnSendMessage.Size = new System.Drawing.Size(110, 23);
            this.btnSendMessage.TabIndex = 8;
            this.btnSendMessage.Text = "Send Message";
            this.btnSendMessage.UseVisualStyleBackColor = true;
            this.btnSendMessage.Click += new System.EventHandler(this.btnSendMessage_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.ForeColor = System.Drawing.Color.Red;
            this.lblStatus.Location = new System.Drawing.Point(136, 371);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(347, 41);
            this.lblStatus.TabIndex = 6;
            this.lblStatus.Text = "Status";
            // 
            // txtEndpoint
            // 
            this.txtEndpoint.Location = new System.Drawing.Point(132, 276);
            this.txtEndpoint.Multiline = true;
            this.txtEndpoint.Name = "txtEndpoint";
            this.txtEndpoint.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtEndpoint.Size = new System.Drawing.Size(351, 65);
            this.txtEndpoint.TabIndex = 7;
            // 
            // Label12
            // 
            this.Label12.AutoSize = true;
            this.Label12.Location = new System.Drawing.Point(17, 293);
            this.Label12.Name = "Label12";
            this.Label12.Size = new System.Drawing.Size(49, 13);
            this.Label12.TabIndex = 10;
            this.Label12.Text = "Endpoint";
            // 
            // Label13
            // 
            this.Label13.AutoSize = true;
            this.Label13.Location = new System.Drawing.Point(16, 225);
            this.Label13.Name = "Label13";
            this.Label13.Size = new System.Drawing.Size(91, 13);
            this.Label13.TabIndex = 6;
            this.Label13.Text = "Message";
            // 
            // txtMessage
            // 
            this.txtMessage.Location = new System.Drawing.Point(132, 224);
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.Size = new System.Drawing.Size(246, 20);
            this.txtMessage.TabIndex = 5;
            // 
            // Label14
            // 
            this.Label14.AutoSize = true;
            this.Label14.Location = new System.Drawing.Point(16, 251);
            this.Label14.Name = "Label14";
            this.Label14.Size = new System.Drawing.Size(84, 13);
            this.Label14.TabIndex = 6;
            this.Label14.Text = "Sender Mail ID";
            // 
            // txtMailFrom
            // 
            this.txtMailFrom.Location = new System.Drawing.Point(132, 250);
            this.txtMailFrom.Name = "txtMailFrom";
            this.txtMailFrom.Size = new System.Drawing.Size(246, 20);
            this.txtMailFrom.TabIndex = 6;
            // 
            // chkCurrencyDer
            // 
            this.chkCurrencyDer.AutoSize = true;
            this.chkCurrencyDer.Location = new System.Drawing.Point(313, 58);
            this.chkCurrencyDer.Name = "chkCurrencyDer";
            this.chkCurrencyDer.Size = new System.Drawing.Size(68, 17);
            this.chkCurrencyDer.TabIndex = 11;
            this.chkCurrencyDer.Text = "Currency";
            this.chkCurrencyDer.UseVisualStyleBackColor = true;
            // 
            // linkLblTOS
            // 
            this.linkLblTOS.AutoSize = true;
            this.linkLblTOS.Location = new System.Drawing.Point(155, 350);
            this.linkLblTOS.Name = "linkLblTOS";
            this.linkLblTOS.Size = new System.Drawing.Size(167, 13);
            this.linkLblTOS.TabIndex = 12;
            this.linkLblTOS.TabStop = true;
            this.linkLblTOS.Text = "I Accept Terms And Conditions";
            this.linkLblTOS.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLblTOS_LinkClicked);
            // 
            // chkTOS
            // 
            this.chkTOS.AutoSize = true;
            this.chkTOS.Location = new System.Drawing.Point(133, 350);
            this.chkTOS.Name = "chkTOS";
            this.chkTOS.Size = new System.Drawing.Size(15, 14);
            this.chkTOS.TabIndex = 13;
            this.chkTOS.UseVisualStyleBackColor = true;
            // 
            // chkEOD
            // 
            this.chkEOD.AutoSize = true;
            this.chkEOD.Location = new System.Drawing.Point(422, 77);
            this.chkEOD.Name = "chkEOD";
            this.chkEOD.Size = new System.Drawing.Size(49, 17);
            this.chkEOD.TabIndex = 14;
            this.chkEOD.Text = "EOD";
            this.chkEOD.UseVisualStyleBackColor = true;
            // 
            // cmbTrialType
            // 
            this.cmbTrialType.FormattingEnabled = true;
            this.cmbTrialType.Items.AddRange(new object[] {
            "",
            "HOUR",
            "DAY",
            "MONTH",
            "ACTIVATIONS"});
            this.cmbTrialType.Location = new System.Drawing.Point(387, 58);
            this.cmbTrialType.Name = "cmbTrialType";
            this.cmbTrialType.Size = new System.Drawing.Size(108, 21);
            this.cmbTrialType.TabIndex = 15;
            this.cmbTrialType.Visible = false;
            // 
            // chkEquity
            // 
            this.chkEquity.AutoSize = true;
            this.chkEquity.Location = new System.Drawing.Point(313, 77);
            this.chkEquity.Name = "chkEquity";
            this.chkEquity.Size = new System.Drawing.Size(93, 17);
            this.chkEquity.TabIndex = 16;
            this.chkEquity.Text = "Financial Spot";
            this.chkEquity.UseVisualStyleBackColor = true;
            // 
            // ChkCombo
            // 
            this.ChkCombo.AutoSize = true;
            this.ChkCombo.Location = new System.Drawing.Point(387, 100);
            this.ChkCombo.Name = "ChkCombo";
            this.ChkCombo.Size = new System.Drawing.Size(73, 17);
            this.ChkCombo.TabIndex = 14;
            this.ChkCombo.Text = "COMBO";
            this.ChkCombo.UseVisualStyleBackColor = true;
            this.ChkCombo.Visible = false;
            // 
            // chkCombo2
            // 
            this.chkCombo2.AutoSize = true;
            this.chkCombo2.Location = new System.Drawing.Point(387, 121);
            this.chkCombo2.Name = "chkCombo2";
            this.chkCombo2.Size = new System.Drawing.Size(103, 17);
            this.chkCombo2.TabIndex = 14;
            this.chkCombo2.Text = "COMBOHFCM";
            this.chkCombo2.UseVisualStyleBackColor = true;
            this.chkCombo2.Visible = false;
            // 
            // ChkCombo3
            // 
            this.ChkCombo3.AutoSize = true;
            this.ChkCombo3.Location = new System.Drawing.Point(387, 144);
            this.ChkCombo3.Name = "ChkCombo3";
            this.ChkCombo3.Size = new System.Drawing.Size(77, 17);
            this.ChkCombo3.TabIndex = 14;
            this.ChkCombo3.Text = "RELIANCE";
            this.ChkCombo3.UseVisualStyleBackColor = true;
            this.ChkCombo3.Visible = false;
            // 
            // ChkReserved1
            // 
            this.ChkReserved1.AutoSize = true;
            this.ChkReserved1.Location = new System.Drawing.Point(387, 167);
            this.ChkReserved1.Name = "ChkReserved1";
            this.ChkReserved1.Size = new System.Drawing.Size(152, 17);
            this.ChkReserved1.TabIndex = 14;
            this.ChkReserved1.Text = "DE-JOD-EXP-ONLY-READ";
            this.ChkReserved1.UseVisualStyleBackColor = true;
            this.ChkReserved1.Visible = false;
            // 
            // Transmitter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.chkEquity);
            this.Controls.Add(this.cmbTrialType);
            this.Controls.Add(this.ChkReserved1);
            this.Controls.Add(this.ChkCombo3);
            this.Controls.Add(this.chkCombo2);
            this.Controls.Add(this.ChkCombo);
            this.Controls.Add(this.chkEOD);
            this.Controls.Add(this.chkTOS);
            this.Controls.Add(this.linkLblTOS);
            this.Controls.Add(this.chkCurrencyDer);
            this.Controls.Add(this.txtEndpoint);
            this.Controls.Add(this.Label12);
            this.Controls.Add(this.btnSendMessage);
            this.Controls.Add(this.cmbAddCondition);
            this.Controls.Add(this.txtMailFrom);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.Label14);
            this.Controls.Add(this.txtContractID);
            this.Controls.Add(this.Label13);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.Label7);
            this.Controls.Add(this.txtAddProdKey1);
            this.Controls.Add(this.Label6);
            this.Controls.Add(this.cmbAddProductType);
            this.Controls.Add(this.chkNCDEXDirect);
            this.Controls.Add(this.chkFnODirect);
            this.Controls.Add(this.chkMCXDirect);
            this.Controls.Add(this.chkYahoo);
            this.Controls.Add(this.txtAddProduct);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.Label5);
            this.Controls.Add(this.lblE);
            this.Controls.Add(this.lblY);
            this.Controls.Add(this.txtPayEmail);
            this.Controls.Add(this.Label11);
            this.Controls.Add(this.txtOwner);
            this.Controls.Add(this.lblX);
            this.Name = "Transmitter";
            this.Size = new System.Drawing.Size(498, 416);
            this.ResumeLayout(false);
            this.PerformLayout();

	}
	private System.Windows.Forms.Label lblX;
	private System.Windows.Forms.TextBox txtOwner;
	private System.Windows.Forms.Label lblY;
	private System.Windows.Forms.CheckBox chkYahoo;
	private System.Windows.Forms.CheckBox chkMCXDirect;
	private System.Windows.Forms.CheckBox chkFnODirect;
	private System.Windows.Forms.CheckBox chkNCDEXDirect;
	private System.Windows.Forms.Label Label4;
	private System.Windows.Forms.ComboBox cmbAddProductType;
	private System.Windows.Forms.Label Label5;
	private System.Windows.Forms.TextBox txtAddProduct;
	private System.Windows.Forms.TextBox txtAddProdKey1;
	private System.Windows.Forms.Label Label6;
	private System.Windows.Forms.Label Label7;
	private System.Windows.Forms.TextBox txtContractID;
	private System.Windows.Forms.Label lblE;
	private System.Windows.Forms.ComboBox cmbAddCondition;
	private System.Windows.Forms.Label Label11;
	private System.Windows.Forms.TextBox txtPayEmail;
	private System.Windows.Forms.Button btnSendMessage;
	private Label lblStatus;
	private TextBox txtEndpoint;
	private Label Label12;
	private Label Label13;
	private TextBox txtMessage;
	private Label Label14;
	private TextBox txtMailFrom;
	private CheckBox chkCurrencyDer;
	private LinkLabel linkLblTOS;
	private CheckBox chkTOS;
	private CheckBox chkEOD;
	private ComboBox cmbTrialType;
	private System.Windows.Forms.CheckBox chkEquity;
	private CheckBox ChkCombo;
	private CheckBox chkCombo2;
	private CheckBox ChkCombo3;
	private CheckBox ChkReserved1;
	#endregion
}
