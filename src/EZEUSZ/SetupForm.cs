/*
 * Dialog that loads a MyProfile's port name, emulator flag and site latitude and longitude into
 * controls and writes them back to its profile field on OK. Nothing is written unless both
 * coordinates parse as numbers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TeleScope;

namespace EZEUSZ
{
	/// <summary>
	/// 接続前に設定するプロファイル項目（ポート名、エミュレータ、観測地の緯度・経度）の設定ダイアログ
	/// </summary>
	public class SetupForm : Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBoxPort;
		private System.Windows.Forms.TextBox textBoxLatitude;
		private System.Windows.Forms.TextBox textBoxLongitude;
		private System.Windows.Forms.CheckBox checkBoxEmulator;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;

		private MyProfile profile;

		public SetupForm(MyProfile mp)
		{
			InitializeComponent();

			profile = mp;
			textBoxPort.Text = profile.PortName;
			checkBoxEmulator.Checked = profile.emulator;
			// ToString and TryParse both use the current culture, so a value shown here parses
			// back the same way on OK.
			textBoxLatitude.Text = profile.SiteLatitude.ToString();
			textBoxLongitude.Text = profile.SiteLongitude.ToString();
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxPort = new System.Windows.Forms.TextBox();
			this.textBoxLatitude = new System.Windows.Forms.TextBox();
			this.textBoxLongitude = new System.Windows.Forms.TextBox();
			this.checkBoxEmulator = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(90, 18);
			this.label1.TabIndex = 0;
			this.label1.Text = "シリアルポート";
			// 
			// textBoxPort
			// 
			this.textBoxPort.Location = new System.Drawing.Point(108, 12);
			this.textBoxPort.Name = "textBoxPort";
			this.textBoxPort.Size = new System.Drawing.Size(150, 19);
			this.textBoxPort.TabIndex = 1;
			// 
			// checkBoxEmulator
			// 
			this.checkBoxEmulator.Location = new System.Drawing.Point(12, 40);
			this.checkBoxEmulator.Name = "checkBoxEmulator";
			this.checkBoxEmulator.Size = new System.Drawing.Size(246, 18);
			this.checkBoxEmulator.TabIndex = 2;
			this.checkBoxEmulator.Text = "エミュレータ実行モード";
			this.checkBoxEmulator.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(30, 60);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(228, 18);
			this.label4.TabIndex = 0;
			this.label4.Text = "（エミュレータの切替は次回起動時から有効）";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 88);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(90, 18);
			this.label2.TabIndex = 0;
			this.label2.Text = "緯度";
			// 
			// textBoxLatitude
			// 
			this.textBoxLatitude.Location = new System.Drawing.Point(108, 85);
			this.textBoxLatitude.Name = "textBoxLatitude";
			this.textBoxLatitude.Size = new System.Drawing.Size(150, 19);
			this.textBoxLatitude.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 113);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(90, 18);
			this.label3.TabIndex = 0;
			this.label3.Text = "経度";
			// 
			// textBoxLongitude
			// 
			this.textBoxLongitude.Location = new System.Drawing.Point(108, 110);
			this.textBoxLongitude.Name = "textBoxLongitude";
			this.textBoxLongitude.Size = new System.Drawing.Size(150, 19);
			this.textBoxLongitude.TabIndex = 4;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(102, 145);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(183, 145);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// SetupForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(270, 180);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.textBoxLongitude);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxLatitude);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.checkBoxEmulator);
			this.Controls.Add(this.textBoxPort);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetupForm";
			this.Text = "設定";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		//----入力値をプロファイルに書き込む。緯度・経度が数値でなければ警告してダイアログを閉じない
		private void buttonOK_Click(object sender, EventArgs e)
		{
			double lat, lon;
			// Checked before any field is written, so a bad coordinate leaves the profile
			// untouched and the dialog open.
			if (!double.TryParse(textBoxLatitude.Text, out lat) || !double.TryParse(textBoxLongitude.Text, out lon))
			{
				MessageBox.Show("緯度・経度には数値を入力してください。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			profile.PortName = textBoxPort.Text;
			profile.emulator = checkBoxEmulator.Checked;
			profile.SiteLatitude = lat;
			profile.SiteLongitude = lon;
			// Setting DialogResult closes the modal dialog and makes ShowDialog return OK; Cancel
			// closes through its button's own DialogResult without writing anything.
			DialogResult = DialogResult.OK;
		}
	}
}
