/*
 * Schedules one unit send so that it arrives at the clock time typed into txtDestTime. CmdAdd
 * builds a query from the target coordinates and eleven unit-count boxes and posts it through
 * ParentA.PostData to a2b.php. GetTime reads the previewed arrival time and travel duration from
 * the returned page and works out when to send. When that send time is reachable, it queues the
 * time in lstZMTime and keeps the page in FYData. After Start, timer1_Tick waits for the queued
 * second and calls FY, which posts the confirming request built from FYData. ParentA and WebURL
 * must be set before Add is pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
namespace TRTools
{
    public class A_YaMiaoFangYu : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox txtCT;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button CmdAdd;
        private System.Windows.Forms.TextBox txtDestTime;
        private System.Windows.Forms.TextBox txtDestY;
        private System.Windows.Forms.TextBox txtDestX;
        private System.Windows.Forms.TextBox txtT1111;
        private System.Windows.Forms.TextBox txtT66;
        private System.Windows.Forms.TextBox txtT33;
        private System.Windows.Forms.TextBox txtT1010;
        private System.Windows.Forms.TextBox txtT88;
        private System.Windows.Forms.TextBox txtT55;
        private System.Windows.Forms.TextBox txtT22;
        private System.Windows.Forms.TextBox txtT99;
        private System.Windows.Forms.TextBox txtT77;
        private System.Windows.Forms.TextBox txtT44;
        private System.Windows.Forms.TextBox txtT1;
        private System.Windows.Forms.ListBox lstZM;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDestTime_infact;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button CmdStart;
		private System.Windows.Forms.Button CmdClear;
		private System.Windows.Forms.Button CmdEnd;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox lstZMTime;
		private System.Windows.Forms.ListBox lstZM_Location;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtLength;
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.txtCT = new System.Windows.Forms.TextBox();
			this.label22 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label44 = new System.Windows.Forms.Label();
			this.label43 = new System.Windows.Forms.Label();
			this.label42 = new System.Windows.Forms.Label();
			this.label41 = new System.Windows.Forms.Label();
			this.label40 = new System.Windows.Forms.Label();
			this.label39 = new System.Windows.Forms.Label();
			this.label38 = new System.Windows.Forms.Label();
			this.label37 = new System.Windows.Forms.Label();
			this.label36 = new System.Windows.Forms.Label();
			this.label35 = new System.Windows.Forms.Label();
			this.label34 = new System.Windows.Forms.Label();
			this.txtLog = new System.Windows.Forms.TextBox();
			this.CmdAdd = new System.Windows.Forms.Button();
			this.txtDestTime = new System.Windows.Forms.TextBox();
			this.txtDestY = new System.Windows.Forms.TextBox();
			this.txtDestX = new System.Windows.Forms.TextBox();
			this.txtT1111 = new System.Windows.Forms.TextBox();
			this.txtT66 = new System.Windows.Forms.TextBox();
			this.txtT33 = new System.Windows.Forms.TextBox();
			this.txtT1010 = new System.Windows.Forms.TextBox();
			this.txtT88 = new System.Windows.Forms.TextBox();
			this.txtT55 = new System.Windows.Forms.TextBox();
			this.txtT22 = new System.Windows.Forms.TextBox();
			this.txtT99 = new System.Windows.Forms.TextBox();
			this.txtT77 = new System.Windows.Forms.TextBox();
			this.txtT44 = new System.Windows.Forms.TextBox();
			this.txtT1 = new System.Windows.Forms.TextBox();
			this.lstZM = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtDestTime_infact = new System.Windows.Forms.TextBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.CmdStart = new System.Windows.Forms.Button();
			this.CmdClear = new System.Windows.Forms.Button();
			this.CmdEnd = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.lstZMTime = new System.Windows.Forms.ListBox();
			this.lstZM_Location = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtLength = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtCT
			// 
			this.txtCT.Location = new System.Drawing.Point(529, 224);
			this.txtCT.Name = "txtCT";
			this.txtCT.ReadOnly = true;
			this.txtCT.Size = new System.Drawing.Size(136, 21);
			this.txtCT.TabIndex = 69;
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Location = new System.Drawing.Point(186, 207);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(77, 12);
			this.label22.TabIndex = 65;
			this.label22.Text = "设定到达时间";
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(341, 140);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(11, 12);
			this.label21.TabIndex = 64;
			this.label21.Text = "Y";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(252, 140);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(11, 12);
			this.label17.TabIndex = 63;
			this.label17.Text = "X";
			// 
			// label44
			// 
			this.label44.AutoSize = true;
			this.label44.Location = new System.Drawing.Point(484, 73);
			this.label44.Name = "label44";
			this.label44.Size = new System.Drawing.Size(101, 12);
			this.label44.TabIndex = 62;
			this.label44.Text = "斧头/探路/帝国兵";
			// 
			// label43
			// 
			this.label43.AutoSize = true;
			this.label43.Location = new System.Drawing.Point(484, 46);
			this.label43.Name = "label43";
			this.label43.Size = new System.Drawing.Size(101, 12);
			this.label43.TabIndex = 61;
			this.label43.Text = "圣骑/德鲁伊/帝骑";
			// 
			// label42
			// 
			this.label42.AutoSize = true;
			this.label42.Location = new System.Drawing.Point(391, 100);
			this.label42.Name = "label42";
			this.label42.Size = new System.Drawing.Size(29, 12);
			this.label42.TabIndex = 60;
			this.label42.Text = "英雄";
			// 
			// label41
			// 
			this.label41.AutoSize = true;
			this.label41.Location = new System.Drawing.Point(391, 73);
			this.label41.Name = "label41";
			this.label41.Size = new System.Drawing.Size(29, 12);
			this.label41.TabIndex = 59;
			this.label41.Text = "拓荒";
			// 
			// label40
			// 
			this.label40.AutoSize = true;
			this.label40.Location = new System.Drawing.Point(331, 46);
			this.label40.Name = "label40";
			this.label40.Size = new System.Drawing.Size(89, 12);
			this.label40.TabIndex = 58;
			this.label40.Text = "矛兵/剑士/禁卫";
			// 
			// label39
			// 
			this.label39.AutoSize = true;
			this.label39.Location = new System.Drawing.Point(174, 100);
			this.label39.Name = "label39";
			this.label39.Size = new System.Drawing.Size(89, 12);
			this.label39.TabIndex = 57;
			this.label39.Text = "日骑/海顿/将骑";
			// 
			// label38
			// 
			this.label38.AutoSize = true;
			this.label38.Location = new System.Drawing.Point(234, 73);
			this.label38.Name = "label38";
			this.label38.Size = new System.Drawing.Size(29, 12);
			this.label38.TabIndex = 56;
			this.label38.Text = "投石";
			// 
			// label37
			// 
			this.label37.AutoSize = true;
			this.label37.Location = new System.Drawing.Point(234, 46);
			this.label37.Name = "label37";
			this.label37.Size = new System.Drawing.Size(29, 12);
			this.label37.TabIndex = 55;
			this.label37.Text = "忽悠";
			// 
			// label36
			// 
			this.label36.AutoSize = true;
			this.label36.Location = new System.Drawing.Point(556, 19);
			this.label36.Name = "label36";
			this.label36.Size = new System.Drawing.Size(29, 12);
			this.label36.TabIndex = 54;
			this.label36.Text = "冲车";
			// 
			// label35
			// 
			this.label35.AutoSize = true;
			this.label35.Location = new System.Drawing.Point(331, 19);
			this.label35.Name = "label35";
			this.label35.Size = new System.Drawing.Size(89, 12);
			this.label35.TabIndex = 53;
			this.label35.Text = "侦察/雷法/使节";
			// 
			// label34
			// 
			this.label34.AutoSize = true;
			this.label34.Location = new System.Drawing.Point(163, 19);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(101, 12);
			this.label34.TabIndex = 52;
			this.label34.Text = "棒子/方阵/古罗马";
			// 
			// txtLog
			// 
			this.txtLog.Location = new System.Drawing.Point(327, 284);
			this.txtLog.Multiline = true;
			this.txtLog.Name = "txtLog";
			this.txtLog.Size = new System.Drawing.Size(341, 102);
			this.txtLog.TabIndex = 51;
			// 
			// CmdAdd
			// 
			this.CmdAdd.Location = new System.Drawing.Point(3, 284);
			this.CmdAdd.Name = "CmdAdd";
			this.CmdAdd.Size = new System.Drawing.Size(75, 23);
			this.CmdAdd.TabIndex = 50;
			this.CmdAdd.Text = "Add";
			this.CmdAdd.UseVisualStyleBackColor = true;
			this.CmdAdd.Click += new System.EventHandler(this.CmdAdd_Click);
			// 
			// txtDestTime
			// 
			this.txtDestTime.Location = new System.Drawing.Point(269, 204);
			this.txtDestTime.Name = "txtDestTime";
			this.txtDestTime.Size = new System.Drawing.Size(125, 21);
			this.txtDestTime.TabIndex = 49;
			this.txtDestTime.Text = "2007-11-02 10:10:10";
			// 
			// txtDestY
			// 
			this.txtDestY.Location = new System.Drawing.Point(358, 137);
			this.txtDestY.Name = "txtDestY";
			this.txtDestY.Size = new System.Drawing.Size(53, 21);
			this.txtDestY.TabIndex = 48;
			this.txtDestY.Text = "-102";
			// 
			// txtDestX
			// 
			this.txtDestX.Location = new System.Drawing.Point(269, 137);
			this.txtDestX.Name = "txtDestX";
			this.txtDestX.Size = new System.Drawing.Size(56, 21);
			this.txtDestX.TabIndex = 47;
			this.txtDestX.Text = "81";
			// 
			// txtT1111
			// 
			this.txtT1111.Location = new System.Drawing.Point(422, 97);
			this.txtT1111.Name = "txtT1111";
			this.txtT1111.Size = new System.Drawing.Size(56, 21);
			this.txtT1111.TabIndex = 46;
			this.txtT1111.Text = "0";
			// 
			// txtT66
			// 
			this.txtT66.Location = new System.Drawing.Point(269, 97);
			this.txtT66.Name = "txtT66";
			this.txtT66.Size = new System.Drawing.Size(56, 21);
			this.txtT66.TabIndex = 45;
			this.txtT66.Text = "1";
			// 
			// txtT33
			// 
			this.txtT33.Location = new System.Drawing.Point(591, 70);
			this.txtT33.Name = "txtT33";
			this.txtT33.Size = new System.Drawing.Size(56, 21);
			this.txtT33.TabIndex = 44;
			this.txtT33.Text = "0";
			// 
			// txtT1010
			// 
			this.txtT1010.Location = new System.Drawing.Point(422, 70);
			this.txtT1010.Name = "txtT1010";
			this.txtT1010.Size = new System.Drawing.Size(56, 21);
			this.txtT1010.TabIndex = 43;
			this.txtT1010.Text = "0";
			// 
			// txtT88
			// 
			this.txtT88.Location = new System.Drawing.Point(269, 70);
			this.txtT88.Name = "txtT88";
			this.txtT88.Size = new System.Drawing.Size(56, 21);
			this.txtT88.TabIndex = 42;
			this.txtT88.Text = "0";
			// 
			// txtT55
			// 
			this.txtT55.Location = new System.Drawing.Point(591, 43);
			this.txtT55.Name = "txtT55";
			this.txtT55.Size = new System.Drawing.Size(56, 21);
			this.txtT55.TabIndex = 41;
			this.txtT55.Text = "0";
			// 
			// txtT22
			// 
			this.txtT22.Location = new System.Drawing.Point(422, 43);
			this.txtT22.Name = "txtT22";
			this.txtT22.Size = new System.Drawing.Size(56, 21);
			this.txtT22.TabIndex = 40;
			this.txtT22.Text = "0";
			// 
			// txtT99
			// 
			this.txtT99.Location = new System.Drawing.Point(269, 43);
			this.txtT99.Name = "txtT99";
			this.txtT99.Size = new System.Drawing.Size(56, 21);
			this.txtT99.TabIndex = 39;
			this.txtT99.Text = "0";
			// 
			// txtT77
			// 
			this.txtT77.Location = new System.Drawing.Point(591, 16);
			this.txtT77.Name = "txtT77";
			this.txtT77.Size = new System.Drawing.Size(56, 21);
			this.txtT77.TabIndex = 38;
			this.txtT77.Text = "0";
			// 
			// txtT44
			// 
			this.txtT44.Location = new System.Drawing.Point(422, 16);
			this.txtT44.Name = "txtT44";
			this.txtT44.Size = new System.Drawing.Size(56, 21);
			this.txtT44.TabIndex = 37;
			this.txtT44.Text = "0";
			// 
			// txtT1
			// 
			this.txtT1.Location = new System.Drawing.Point(269, 16);
			this.txtT1.Name = "txtT1";
			this.txtT1.Size = new System.Drawing.Size(56, 21);
			this.txtT1.TabIndex = 36;
			this.txtT1.Text = "0";
			// 
			// lstZM
			// 
			this.lstZM.FormattingEnabled = true;
			this.lstZM.ItemHeight = 12;
			this.lstZM.Location = new System.Drawing.Point(2, 3);
			this.lstZM.Name = "lstZM";
			this.lstZM.Size = new System.Drawing.Size(155, 64);
			this.lstZM.TabIndex = 35;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(186, 180);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(77, 12);
			this.label1.TabIndex = 71;
			this.label1.Text = "当前到达时间";
			// 
			// txtDestTime_infact
			// 
			this.txtDestTime_infact.Location = new System.Drawing.Point(269, 177);
			this.txtDestTime_infact.Name = "txtDestTime_infact";
			this.txtDestTime_infact.Size = new System.Drawing.Size(125, 21);
			this.txtDestTime_infact.TabIndex = 70;
			// 
			// timer1
			// 
			this.timer1.Interval = 700;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// CmdStart
			// 
			this.CmdStart.Location = new System.Drawing.Point(2, 344);
			this.CmdStart.Name = "CmdStart";
			this.CmdStart.Size = new System.Drawing.Size(75, 23);
			this.CmdStart.TabIndex = 72;
			this.CmdStart.Text = "Start";
			this.CmdStart.UseVisualStyleBackColor = true;
			this.CmdStart.Click += new System.EventHandler(this.CmdStart_Click);
			// 
			// CmdClear
			// 
			this.CmdClear.Location = new System.Drawing.Point(84, 284);
			this.CmdClear.Name = "CmdClear";
			this.CmdClear.Size = new System.Drawing.Size(75, 23);
			this.CmdClear.TabIndex = 73;
			this.CmdClear.Text = "Clear";
			this.CmdClear.UseVisualStyleBackColor = true;
			this.CmdClear.Click += new System.EventHandler(this.CmdClear_Click);
			// 
			// CmdEnd
			// 
			this.CmdEnd.Enabled = false;
			this.CmdEnd.Location = new System.Drawing.Point(84, 344);
			this.CmdEnd.Name = "CmdEnd";
			this.CmdEnd.Size = new System.Drawing.Size(75, 23);
			this.CmdEnd.TabIndex = 74;
			this.CmdEnd.Text = "End";
			this.CmdEnd.UseVisualStyleBackColor = true;
			this.CmdEnd.Click += new System.EventHandler(this.CmdEnd_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(484, 224);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 12);
			this.label2.TabIndex = 77;
			this.label2.Text = "Time";
			// 
			// lstZMTime
			// 
			this.lstZMTime.FormattingEnabled = true;
			this.lstZMTime.ItemHeight = 12;
			this.lstZMTime.Location = new System.Drawing.Point(2, 73);
			this.lstZMTime.Name = "lstZMTime";
			this.lstZMTime.Size = new System.Drawing.Size(155, 64);
			this.lstZMTime.TabIndex = 79;
			// 
			// lstZM_Location
			// 
			this.lstZM_Location.FormattingEnabled = true;
			this.lstZM_Location.ItemHeight = 12;
			this.lstZM_Location.Location = new System.Drawing.Point(2, 143);
			this.lstZM_Location.Name = "lstZM_Location";
			this.lstZM_Location.Size = new System.Drawing.Size(155, 64);
			this.lstZM_Location.TabIndex = 80;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(234, 234);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(29, 12);
			this.label3.TabIndex = 82;
			this.label3.Text = "路程";
			// 
			// txtLength
			// 
			this.txtLength.Location = new System.Drawing.Point(269, 231);
			this.txtLength.Name = "txtLength";
			this.txtLength.Size = new System.Drawing.Size(125, 21);
			this.txtLength.TabIndex = 81;
			// 
			// A_YaMiaoFangYu
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(677, 395);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtLength);
			this.Controls.Add(this.lstZM_Location);
			this.Controls.Add(this.lstZMTime);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.CmdEnd);
			this.Controls.Add(this.CmdClear);
			this.Controls.Add(this.CmdStart);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtDestTime_infact);
			this.Controls.Add(this.txtCT);
			this.Controls.Add(this.label22);
			this.Controls.Add(this.label21);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.label44);
			this.Controls.Add(this.label43);
			this.Controls.Add(this.label42);
			this.Controls.Add(this.label41);
			this.Controls.Add(this.label40);
			this.Controls.Add(this.label39);
			this.Controls.Add(this.label38);
			this.Controls.Add(this.label37);
			this.Controls.Add(this.label36);
			this.Controls.Add(this.label35);
			this.Controls.Add(this.label34);
			this.Controls.Add(this.txtLog);
			this.Controls.Add(this.CmdAdd);
			this.Controls.Add(this.txtDestTime);
			this.Controls.Add(this.txtDestY);
			this.Controls.Add(this.txtDestX);
			this.Controls.Add(this.txtT1111);
			this.Controls.Add(this.txtT66);
			this.Controls.Add(this.txtT33);
			this.Controls.Add(this.txtT1010);
			this.Controls.Add(this.txtT88);
			this.Controls.Add(this.txtT55);
			this.Controls.Add(this.txtT22);
			this.Controls.Add(this.txtT99);
			this.Controls.Add(this.txtT77);
			this.Controls.Add(this.txtT44);
			this.Controls.Add(this.txtT1);
			this.Controls.Add(this.lstZM);
			this.Name = "A_YaMiaoFangYu";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "压秒防御";
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Prepended directly to "a2b.php", so any path separator must already be part of this
        /// value.
        /// </summary>
        public string WebURL = "";
        /// <summary>
        /// Supplies GetMapID and PostData; a null value throws on the first Add.
        /// </summary>
        public FrmMain ParentA = null;

        /// <summary>
        /// Group 2 is the span's text, read as the previewed arrival clock time.
        /// </summary>
        Regex RegFY = new Regex("于 <span id=([^>]*?)>([^<>]*?)<", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Group 1 is the travel duration text before "&amp;nbsp&lt;/td&gt;", parsed later as
        /// h:m:s.
        /// </summary>
        Regex RegSJ = new Regex(">需时 ([^<>]*?) &nbsp</td>", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// The page from the last GetTime call that succeeded, which FY later resubmits from.
        /// </summary>
        string FYData = "";
        /// <summary>
        /// RegID and RegA pull the hidden "id" and "a" form values out of FYData.
        /// </summary>
        Regex RegID = new Regex("<input type=\"hidden\" name=\"id\" value=\"([^\"]*?)\">", RegexOptions.Compiled | RegexOptions.Singleline);
        Regex RegA = new Regex("<input type=\"hidden\" name=\"a\" value=\"([^\"]*?)\">", RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Map id of the target, set by CmdAdd and sent by FY as kid.
        /// </summary>
        string KID = "";



        public A_YaMiaoFangYu()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }

        private void CmdAdd_Click(object sender, System.EventArgs e)
        {
            // int.Parse throws on non-numeric coordinates, which aborts the click before any list
            // is touched.
            KID = ParentA.GetMapID(int.Parse(txtDestX.Text), int.Parse(txtDestY.Text)).ToString();

            StringBuilder sb = new StringBuilder();
            // Values are appended without URL encoding; lstZM keeps only this single query, which
            // GetTime reads as Items[0].
            sb.Append("?s1=ok");
            sb.Append("&b=1");
            sb.Append("&x=" + txtDestX.Text);
            sb.Append("&y=" + txtDestY.Text);
            sb.Append("&c=2");
            sb.Append("&t1=" + txtT1.Text);
            sb.Append("&t2=" + txtT22.Text);
            sb.Append("&t3=" + txtT33.Text);
            sb.Append("&t4=" + txtT44.Text);
            sb.Append("&t5=" + txtT55.Text);
            sb.Append("&t6=" + txtT66.Text);
            sb.Append("&t7=" + txtT77.Text);
            sb.Append("&t8=" + txtT88.Text);
            sb.Append("&t9=" + txtT99.Text);
            sb.Append("&t10=" + txtT1010.Text);
            sb.Append("&t11=" + txtT1111.Text);

            lstZM.Items.Clear();
            lstZM.Items.Add(sb.ToString());
            // The return value of GetTime is ignored; if the target is not reachable, lstZMTime
            // stays empty and the timer never sends.
            lstZMTime.Items.Clear();

            GetTime();
            lstZM_Location.Items.Clear();
            lstZM_Location.Items.Add(txtDestX.Text + "|" + txtDestY.Text);

        }


        /// <summary>
        /// Returns true and queues a send time only when the wanted arrival is later than the
        /// previewed one.
        /// </summary>
        bool GetTime()
        {
            // Taken before the post, so the send time is measured from the moment the request
            // started.
            DateTime CT = DateTime.Now;
            string page = ParentA.PostData(lstZM.Items[0].ToString(), WebURL + "a2b.php");
            Match m = RegFY.Match(page);
            string FYtime = m.Groups[2].Value;

            m = RegSJ.Match(page);
            string SJtime = m.Groups[1].Value;


            txtDestTime_infact.Text = FYtime;
            txtLength.Text = SJtime;

            string[] ss;
            // Expects exactly three parts; for example "1:02:03" adds 1 h, 2 min and 3 s to the
            // current time, and fewer parts throw.
            ss = SJtime.Split(':');
            DateTime arrival = DateTime.Now;
            arrival = arrival.AddHours(double.Parse(ss[0]));
            arrival = arrival.AddMinutes(double.Parse(ss[1]));
            arrival = arrival.AddSeconds(double.Parse(ss[2]));

            DateTime wanted = DateTime.Parse(txtDestTime.Text);
            // Uses the date of the computed arrival and the page's clock time, so a trip ending
            // after midnight gets the next day's date.
            DateTime previewed = DateTime.Parse(arrival.ToString("yyyy-MM-dd ") + FYtime);
            if (wanted > previewed)
            {
                // Delays the send by the gap. For example, with a preview of 10:09:50 and a target
                // of 10:10:10, the send time is CT plus 20 s.
                CT += (wanted - previewed);
                lstZMTime.Items.Add(CT.ToString("yyyy-MM-dd HH:mm:ss"));
                FYData = page;
                return true;
            }
            else
            {
                return false;
            }


        }



        /// <summary>
        /// The unit counts are read from the text boxes at send time, so edits made after Add
        /// change what is sent. The response is discarded.
        /// </summary>
        void FY(string page)
        {
            string id = "";
            string a = "";
            // If a hidden field is missing, its value is sent empty.
            if (RegID.IsMatch(page))
            {
                Match m = RegID.Match(page);
                id = m.Groups[1].Value;
            }
            if (RegA.IsMatch(page))
            {
                Match m = RegA.Match(page);
                a = m.Groups[1].Value;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("?s1=ok&id=" + id);
            sb.Append("&a=" + a);
            sb.Append("&c=2");
            sb.Append("&kid=" + KID);
            sb.Append("&t1=" + txtT1.Text);
            sb.Append("&t2=" + txtT22.Text);
            sb.Append("&t3=" + txtT33.Text);
            sb.Append("&t4=" + txtT44.Text);
            sb.Append("&t5=" + txtT55.Text);
            sb.Append("&t6=" + txtT66.Text);
            sb.Append("&t7=" + txtT77.Text);
            sb.Append("&t8=" + txtT88.Text);
            sb.Append("&t9=" + txtT99.Text);
            sb.Append("&t10=" + txtT1010.Text);
            sb.Append("&t11=" + txtT1111.Text);
            ParentA.PostData(sb.ToString(), WebURL + "a2b.php");
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // The 700 ms interval is under one second, so each clock second normally appears in
            // txtCT at least once.
            if (lstZMTime.Items.Count > 0)
            {

                txtCT.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Exact string match on the "yyyy-MM-dd HH:mm:ss" form; removing the entry
                // afterwards stops a second tick in the same second from sending again.
                if (txtCT.Text == lstZMTime.Items[0].ToString())
                {
                    FY(FYData);
                    lstZMTime.Items.RemoveAt(0);
                }
            }
        }

        private void CmdStart_Click(object sender, System.EventArgs e)
        {
            // Exactly one of Start and End stays enabled; End begins disabled.
            timer1.Enabled = true;
            CmdStart.Enabled = false;
            CmdEnd.Enabled = true;
        }

        private void CmdEnd_Click(object sender, System.EventArgs e)
        {
            timer1.Enabled = false;
            CmdStart.Enabled = true;
            CmdEnd.Enabled = false;
        }

        private void CmdClear_Click(object sender, System.EventArgs e)
        {
            // FYData and KID are left as they are, but nothing sends until a new Add queues a
            // time.
            lstZM.Items.Clear();
            lstZM_Location.Items.Clear();
            lstZMTime.Items.Clear();
        }
	}
}
