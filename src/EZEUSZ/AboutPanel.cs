using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EZEUSZ
{
	public class AboutPanel : Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.ComponentModel.Container components = null;

		public AboutPanel()
		{
			InitializeComponent();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutPanel));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(50, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(210, 58);
			this.label1.TabIndex = 1;
			this.label1.Text = "ASCOM Telescope Driver for E-ZEUS \r\n\r\nCopyright(C) 2009-2016  山田太郎\r\n                       All Rights Reserved\r\n";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(12, 18);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// label2
			// 
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label2.Location = new System.Drawing.Point(12, 88);
			this.label2.Name = "label2";
			this.label2.Padding = new System.Windows.Forms.Padding(3, 5, 0, 0);
			this.label2.Size = new System.Drawing.Size(248, 76);
			this.label2.TabIndex = 2;
			this.label2.Text = "\u3000\u3000バージョン\u3000:\u3000Ver. \r\n\r\n\u3000\u3000自動導入\u3000:\u3000AGS,、E-ZEUS、E-ZEUSⅡ\r\n\r\n\u3000\u3000架台\u3000\u3000\u3000\u3000:\u3000ドイツ式赤道儀\r\n";
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button1.Location = new System.Drawing.Point(110, 176);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(60, 23);
			this.button1.TabIndex = 0;
			this.button1.Text = "閉じる";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// AboutPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(274, 209);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "AboutPanel";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "About";
			this.Load += new System.EventHandler(this.AboutPanel_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}

		private void AboutPanel_Load(object sender, EventArgs e)
		{
			String[] sp = null;
			String str = null;
			int cnt = 0;
			String line = null;

			// バージョンの表示位置「Ver. 」
			str = label2.Text;
			// Splitting on '\n' leaves a '\r' at the end of each line. The loop trims that from
			// non-empty lines, so the first line can be extended and every line joined again with
			// "\r\n".
			sp = str.Split(new char[] { '\n' });
			for (cnt = 0; cnt < sp.Length; cnt++)
			{
				line = sp[cnt];
				int len = line.Length;
				if (len != 0)
				{
					sp[cnt] = line.Substring(0, len - 1);
				}
			}

			sp[0] = sp[0] + "2.10" + "β" + "(IPC)";

			// 連結した文字の送出
			str = "";
			for (cnt = 0; cnt < sp.Length; cnt++)
			{
				str = str + sp[cnt] + "\r\n";
			}

			label2.Text = str;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
