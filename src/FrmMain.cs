/*
 * A small window with a server address box and one button. Each click opens a new A_YaMiaoFangYu
 * form and hands it the typed address and a reference to this window. Through that reference the
 * opened form can reach two public helpers: GetMapID turns map coordinates into a cell id, and
 * PostData sends a form-encoded POST and returns the reply text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
namespace TRTools
{
    /// <summary>
    /// Main window: takes the game server's address and opens the tools, which post to the server
    /// through PostData.
    /// </summary>
    public class FrmMain : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtWebURL;
        private System.Windows.Forms.Button CmdYaMiaoFangYu;
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components starts as null and InitializeComponent never assigns it, so without this
            // check Dispose would throw.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
			this.label1 = new System.Windows.Forms.Label();
			this.txtWebURL = new System.Windows.Forms.TextBox();
			this.CmdYaMiaoFangYu = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "WebURL";
			// 
			// txtWebURL
			// 
			this.txtWebURL.Location = new System.Drawing.Point(59, 12);
			this.txtWebURL.Name = "txtWebURL";
			this.txtWebURL.Size = new System.Drawing.Size(221, 21);
			this.txtWebURL.TabIndex = 1;
			// 
			// CmdYaMiaoFangYu
			// 
			this.CmdYaMiaoFangYu.Location = new System.Drawing.Point(59, 39);
			this.CmdYaMiaoFangYu.Name = "CmdYaMiaoFangYu";
			this.CmdYaMiaoFangYu.Size = new System.Drawing.Size(75, 23);
			this.CmdYaMiaoFangYu.TabIndex = 2;
			this.CmdYaMiaoFangYu.Text = "压秒防御";
			this.CmdYaMiaoFangYu.UseVisualStyleBackColor = true;
			this.CmdYaMiaoFangYu.Click += new System.EventHandler(this.CmdYaMiaoFangYu_Click);
			// 
			// FrmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 74);
			this.Controls.Add(this.CmdYaMiaoFangYu);
			this.Controls.Add(this.txtWebURL);
			this.Controls.Add(this.label1);
			this.Name = "FrmMain";
			this.Text = "TRTools";
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components = null;

        public FrmMain()
        {
            InitializeComponent();
        }

        private void CmdYaMiaoFangYu_Click(object sender, System.EventArgs e)
        {
            // Each click creates a separate form, so several can be open at once.
            A_YaMiaoFangYu f = new A_YaMiaoFangYu();
            f.WebURL = txtWebURL.Text;
            f.ParentA = this;
            f.Show();
        }

        /// <summary>
        /// Id of map cell (x|y) on the 801 by 801 map: (-400|400) is 1, (0|0) is 320801.
        /// </summary>
        public int GetMapID(int x, int y)
        {
            // Worked example for (3|4): (400-4)*801 + (3+401) = 317196 + 404 = 317600; x from -400
            // to 400 gives 1 to 801 within a row.
            return (400 - y) * 801 + (x + 401);
        }

        /// <summary>
        /// Posts data, a query string that begins with "?", as a form to url and returns the page.
        /// </summary>
        public string PostData(string data, string url)
        {
            // TrimStart drops any leading '?' because a form body carries none; the rest is sent
            // as given, so the caller must already have URL-encoded the values.
            byte[] body = Encoding.UTF8.GetBytes(data.TrimStart('?'));
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // ContentLength counts UTF-8 bytes, not characters, and must be set before
            // GetRequestStream.
            req.ContentLength = body.Length;
            using (Stream s = req.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }
            // GetResponse throws a WebException on a 4xx or 5xx status, such as the 404 for any
            // path other than a2b.php.
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
            {
                // The body is always decoded as UTF-8, whatever charset the reply declares.
                return sr.ReadToEnd();
            }
        }
    }
}
