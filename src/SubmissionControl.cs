/*
 * A WinForms control collects an email, name, subject and message, checks them, and posts them to
 * an address built from the base URL given to its constructor. Clicking send validates the fields,
 * fills a text template with them, and hashes a value taken from the filled text's length. It then
 * builds the request URL from the base URL, a product id, that hash and the email. PostForm sends
 * the body Base64-encoded and returns the reply, or null on any exception. Once a reply contains
 * the expected marker, the submitted flag makes later clicks wait three seconds and send nothing.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.IO;

public sealed class SubmissionControl: UserControl{private string baseUrl;private bool submitted;private
System.ComponentModel.IContainer components;private Label emailLabel;private TextBox emailTextBox;
private Label subjectLabel;private TextBox subjectTextBox;private Label nameLabel;private TextBox nameTextBox;
private Button sendButton;private Label statusLabel;private TextBox messageTextBox;private Label messageLabel;
internal SubmissionControl(string url){baseUrl = url;InitializeComponent();}private void OnSendClick(object sender,EventArgs e){
// After a successful send, each click only blocks for three seconds. Validation errors appear in a
// message box and stop the send.
if(submitted){System.Threading.Thread.Sleep(3000);return;}string error=ValidateInput();if(error!=null)
{MessageBox.Show(error,StringTable.LookupString(130620167));return;}string body=StringTable.LookupString(130674573);
// Placeholders are replaced in order: email, name, subject, then message. The check value adds a
// fixed number to the body length. For example, a 120-character body gives 67529872, whose decimal
// text is MD5-hashed.
body=body.Replace(StringTable.LookupString(130651952),emailTextBox.Text);body=body.Replace(StringTable.LookupString(130671027),
nameTextBox.Text);body=body.Replace(StringTable.LookupString(130671021),subjectTextBox.Text);body=body.Replace(StringTable.LookupString(130670937),
messageTextBox.Text);int checkValue=body.Length+67529752;string hash=ValueEncoder.ComputeMd5Hex(checkValue.ToString());string
url,response;string[]parts=new string[7];parts[0]=baseUrl;parts[1]=StringTable.LookupString(130672707);parts[2]=
ClientTag.ProductId.ToString();parts[3]=StringTable.LookupString(130670923);parts[4]=hash;parts[5]=StringTable.LookupString(130670946);
// The send succeeds only when the reply is non-empty and its lowercase form contains the looked-up
// marker. Otherwise the status shows a prefix followed by the reply, which is empty when PostForm
// returned null.
parts[6]=emailTextBox.Text;url=string.Concat(parts);response=PostForm(url,body);if(!string.IsNullOrEmpty(response)
&&response.ToLower().IndexOf(StringTable.LookupString(130653398))>=0){statusLabel.Text=StringTable.LookupString(130670871);submitted=
true;return;}statusLabel.Text=StringTable.LookupString(130673050)+response;}private string ValidateInput(){string errors=
null;if(string.IsNullOrEmpty(emailTextBox.Text)==true){if(errors!=null){errors+=StringTable.LookupString(130614810);
}errors+=StringTable.LookupString(130670896);}if(string.IsNullOrEmpty(nameTextBox.Text)==true){if(errors!=null)
{errors+=StringTable.LookupString(130614810);}errors+=StringTable.LookupString(130651010);}if(string.IsNullOrEmpty(subjectTextBox.Text)
==true){if(errors!=null){errors+=StringTable.LookupString(130614810);}errors+=StringTable.LookupString(130670894);}if(string.IsNullOrEmpty(messageTextBox.Text)
==true){if(errors!=null){errors+=StringTable.LookupString(130614810);}errors+=StringTable.LookupString(130671308);}string email=emailTextBox.Text;
string[]parts;parts=email.Split(new char[]{'@'});if(parts.Length!=2){if(errors!=null){errors+=StringTable.LookupString(130614810);
}errors+=StringTable.LookupString(130671248);}else{string domain=parts[1];parts=domain.Split(new char[]{'.'});
if(parts.Length<2){if(errors!=null){errors+=StringTable.LookupString(130614810);}errors+=StringTable.LookupString(130671248);
}}return errors;}public string PostForm(string url,string data){try{byte[]bytes=System.Text.
Encoding.ASCII.GetBytes(data);data=Convert.ToBase64String(bytes);HttpWebRequest request=
(HttpWebRequest)WebRequest.Create(url);request.Method=StringTable.LookupString(130633415);request.
ContentType=StringTable.LookupString(130632308);request.ContentLength=data.Length;Stream stream=request.GetRequestStream();
// Disposing the writer closes the request stream before the response is read. ContentLength
// matches because Base64 output is single-byte ASCII.
using(StreamWriter writer=new StreamWriter(stream)){writer.Write(data);writer.Flush();writer.Close();
}HttpWebResponse response=(HttpWebResponse)request.GetResponse();using(StreamReader reader
=new StreamReader(response.GetResponseStream())){string result=reader.ReadToEnd();return
result;}}catch{return null;}}protected override void Dispose(bool disposing){if(disposing&&
components!=null){components.Dispose();}base.Dispose(disposing);}private void InitializeComponent(){emailLabel=new Label();
emailTextBox=new TextBox();subjectLabel=new Label();subjectTextBox=new TextBox();nameLabel=new Label();nameTextBox=new TextBox();
sendButton=new Button();statusLabel=new Label();messageTextBox=new TextBox();messageLabel=new Label();SuspendLayout();
emailLabel.AutoSize=true;emailLabel.Location=new Point(17,11);emailLabel.Name=StringTable.LookupString(130622425);emailLabel.
Size=new Size(32,13);emailLabel.TabIndex=0;emailLabel.Text=StringTable.LookupString(130650183);emailTextBox.Location=new
Point(133,9);emailTextBox.Name=StringTable.LookupString(130671241);emailTextBox.Size=new Size(350,20);emailTextBox.TabIndex
=0;subjectLabel.AutoSize=true;subjectLabel.Location=new Point(16,59);subjectLabel.Name=StringTable.LookupString(130636773);
subjectLabel.Size=new Size(43,13);subjectLabel.TabIndex=0;subjectLabel.Text=StringTable.LookupString(130671294);subjectTextBox.Location
=new Point(132,56);subjectTextBox.Name=StringTable.LookupString(130671276);subjectTextBox.Size=new Size(350,20);subjectTextBox.TabIndex
=2;nameLabel.AutoSize=true;nameLabel.Location=new Point(17,34);nameLabel.Name=StringTable.LookupString(130615258);
nameLabel.Size=new Size(38,13);nameLabel.TabIndex=0;nameLabel.Text=StringTable.LookupString(130671199);nameTextBox.Location
=new Point(132,32);nameTextBox.Name=StringTable.LookupString(130671171);nameTextBox.Size=new Size(351,20);nameTextBox.TabIndex
=1;sendButton.Location=new Point(20,349);sendButton.Name=StringTable.LookupString(130671216);sendButton.Size=new Size(110,23);
sendButton.TabIndex=4;sendButton.Text=StringTable.LookupString(130650298);sendButton.UseVisualStyleBackColor=true;sendButton.
Click +=new EventHandler(OnSendClick);statusLabel.AutoSize=true;statusLabel.ForeColor=Color.Red;statusLabel.Location
=new Point(136,352);statusLabel.Name=StringTable.LookupString(130671200);statusLabel.Size=new Size(40,13);statusLabel.TabIndex
=6;statusLabel.Text=StringTable.LookupString(130650219);messageTextBox.Location=new Point(132,82);messageTextBox.Multiline=true;
messageTextBox.Name=StringTable.LookupString(130671120);messageTextBox.ScrollBars=ScrollBars.Both;messageTextBox.Size=new Size(351,259);
messageTextBox.TabIndex=3;messageLabel.AutoSize=true;messageLabel.Location=new Point(17,96);messageLabel.Name=StringTable.LookupString(130636400);
messageLabel.Size=new Size(35,13);messageLabel.TabIndex=10;messageLabel.Text=StringTable.LookupString(130671105);AutoScaleDimensions
=new SizeF(6f,13f);AutoScaleMode=AutoScaleMode.Font;BorderStyle=BorderStyle.FixedSingle;
Controls.Add(messageTextBox);Controls.Add(messageLabel);Controls.Add(sendButton);Controls.Add(statusLabel);Controls.Add
(subjectTextBox);Controls.Add(subjectLabel);Controls.Add(nameTextBox);Controls.Add(nameLabel);Controls.Add(emailTextBox);
Controls.Add(emailLabel);Name=StringTable.LookupString(130671157);Size=new Size(498,373);ResumeLayout(false);
PerformLayout();}}
