/*
 * Builds the main window around one DriverLib and the profile it returns, subscribing to the
 * driver's static connect and setup events. A 500 ms timer, switched on and off by the connect
 * handler, polls position, sidereal time and pier side into labels; the handler also refreshes
 * them once straight away. Goto and sync first hand the typed target to the driver and stop if
 * either box is not a number. Hand-pad buttons use the driver's direction labels as their text and
 * start motion on press and send another speed on release. Closing stops the timer, saves the
 * profile, disconnects and removes the static handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TeleScope;

namespace EZEUSZ
{
	/// <summary>
	/// メインウィンドウ。DriverLib を作成し、接続・導入・同期・ハンドパッド・パーキングを操作する。
	/// </summary>
	public class MainForm : Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label labelRA;
		private System.Windows.Forms.Label labelDec;
		private System.Windows.Forms.Label labelAzimuth;
		private System.Windows.Forms.Label labelAltitude;
		private System.Windows.Forms.Label labelLST;
		private System.Windows.Forms.Label labelSide;
		private System.Windows.Forms.TextBox textBoxRA;
		private System.Windows.Forms.TextBox textBoxDec;
		private System.Windows.Forms.Button buttonConnect;
		private System.Windows.Forms.Button buttonGoto;
		private System.Windows.Forms.Button buttonSync;
		private System.Windows.Forms.Button buttonUp;
		private System.Windows.Forms.Button buttonRight;
		private System.Windows.Forms.Button buttonDown;
		private System.Windows.Forms.Button buttonLeft;
		private System.Windows.Forms.ComboBox comboBoxSpeed;
		private System.Windows.Forms.Button buttonAbort;
		private System.Windows.Forms.Button buttonPark;
		private System.Windows.Forms.Button buttonUnpark;
		private System.Windows.Forms.Button buttonSetPark;
		private System.Windows.Forms.Button buttonHome;
		private System.Windows.Forms.Button buttonSetup;
		private System.Windows.Forms.Button buttonAbout;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Owns the timer, so Dispose releases it with the form.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private DriverLib driver;
		/// <summary>
		/// Passed to SetupForm and handed back to the driver with SetProfile after setup OK and on
		/// every close.
		/// </summary>
		private MyProfile profile;

		public MainForm()
		{
			InitializeComponent();

			// ドライバはプロファイルを読み、エミュレータモードならEM200ウィンドウを開く
			driver = new DriverLib();
			profile = driver.GetProfile();
			// The events are static, so these subscriptions outlive the form unless FormClosing
			// removes them.
			DriverLib.ConnectHandler += new DriverLib.ConnectEventHandler(driver_Connect);
			DriverLib.SetupHandler += new DriverLib.SetupEventHandler(driver_Setup);

			// ハンドパッドの表示は上・右・下・左の順
			buttonUp.Text = driver.ButtonUp;
			// MovePad acts only on the texts "N", "S", "E" and "W", so a driver label other than
			// these leaves that button without effect.
			buttonRight.Text = driver.ButtonRight;
			buttonDown.Text = driver.ButtonDown;
			buttonLeft.Text = driver.ButtonLeft;
			// Selects the entry whose index equals Middle's value; an index past the three entries
			// would throw ArgumentOutOfRangeException.
			comboBoxSpeed.SelectedIndex = (int)TelescopeSpeed.Middle;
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
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.labelRA = new System.Windows.Forms.Label();
			this.labelDec = new System.Windows.Forms.Label();
			this.labelAzimuth = new System.Windows.Forms.Label();
			this.labelAltitude = new System.Windows.Forms.Label();
			this.labelLST = new System.Windows.Forms.Label();
			this.labelSide = new System.Windows.Forms.Label();
			this.textBoxRA = new System.Windows.Forms.TextBox();
			this.textBoxDec = new System.Windows.Forms.TextBox();
			this.buttonConnect = new System.Windows.Forms.Button();
			this.buttonGoto = new System.Windows.Forms.Button();
			this.buttonSync = new System.Windows.Forms.Button();
			this.buttonUp = new System.Windows.Forms.Button();
			this.buttonRight = new System.Windows.Forms.Button();
			this.buttonDown = new System.Windows.Forms.Button();
			this.buttonLeft = new System.Windows.Forms.Button();
			this.comboBoxSpeed = new System.Windows.Forms.ComboBox();
			this.buttonAbort = new System.Windows.Forms.Button();
			this.buttonPark = new System.Windows.Forms.Button();
			this.buttonUnpark = new System.Windows.Forms.Button();
			this.buttonSetPark = new System.Windows.Forms.Button();
			this.buttonHome = new System.Windows.Forms.Button();
			this.buttonSetup = new System.Windows.Forms.Button();
			this.buttonAbout = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 18);
			this.label1.TabIndex = 0;
			this.label1.Text = "赤経";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 18);
			this.label2.TabIndex = 0;
			this.label2.Text = "赤緯";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 65);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(60, 18);
			this.label3.TabIndex = 0;
			this.label3.Text = "方位";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 90);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(60, 18);
			this.label4.TabIndex = 0;
			this.label4.Text = "高度";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(12, 115);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(60, 18);
			this.label5.TabIndex = 0;
			this.label5.Text = "恒星時";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(12, 140);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(60, 18);
			this.label6.TabIndex = 0;
			this.label6.Text = "ピア側";
			// 
			// labelRA
			// 
			this.labelRA.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelRA.Location = new System.Drawing.Point(78, 12);
			this.labelRA.Name = "labelRA";
			this.labelRA.Size = new System.Drawing.Size(110, 20);
			this.labelRA.TabIndex = 0;
			// 
			// labelDec
			// 
			this.labelDec.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelDec.Location = new System.Drawing.Point(78, 37);
			this.labelDec.Name = "labelDec";
			this.labelDec.Size = new System.Drawing.Size(110, 20);
			this.labelDec.TabIndex = 0;
			// 
			// labelAzimuth
			// 
			this.labelAzimuth.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAzimuth.Location = new System.Drawing.Point(78, 62);
			this.labelAzimuth.Name = "labelAzimuth";
			this.labelAzimuth.Size = new System.Drawing.Size(110, 20);
			this.labelAzimuth.TabIndex = 0;
			// 
			// labelAltitude
			// 
			this.labelAltitude.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAltitude.Location = new System.Drawing.Point(78, 87);
			this.labelAltitude.Name = "labelAltitude";
			this.labelAltitude.Size = new System.Drawing.Size(110, 20);
			this.labelAltitude.TabIndex = 0;
			// 
			// labelLST
			// 
			this.labelLST.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelLST.Location = new System.Drawing.Point(78, 112);
			this.labelLST.Name = "labelLST";
			this.labelLST.Size = new System.Drawing.Size(110, 20);
			this.labelLST.TabIndex = 0;
			// 
			// labelSide
			// 
			this.labelSide.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelSide.Location = new System.Drawing.Point(78, 137);
			this.labelSide.Name = "labelSide";
			this.labelSide.Size = new System.Drawing.Size(110, 20);
			this.labelSide.TabIndex = 0;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(12, 175);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(110, 18);
			this.label7.TabIndex = 0;
			this.label7.Text = "目標 赤経 (時)";
			// 
			// textBoxRA
			// 
			this.textBoxRA.Location = new System.Drawing.Point(128, 172);
			this.textBoxRA.Name = "textBoxRA";
			this.textBoxRA.Size = new System.Drawing.Size(60, 19);
			this.textBoxRA.TabIndex = 2;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(12, 200);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(110, 18);
			this.label8.TabIndex = 0;
			this.label8.Text = "目標 赤緯 (度)";
			// 
			// textBoxDec
			// 
			this.textBoxDec.Location = new System.Drawing.Point(128, 197);
			this.textBoxDec.Name = "textBoxDec";
			this.textBoxDec.Size = new System.Drawing.Size(60, 19);
			this.textBoxDec.TabIndex = 3;
			// 
			// buttonConnect
			// 
			this.buttonConnect.Location = new System.Drawing.Point(200, 10);
			this.buttonConnect.Name = "buttonConnect";
			this.buttonConnect.Size = new System.Drawing.Size(90, 23);
			this.buttonConnect.TabIndex = 1;
			this.buttonConnect.Text = "接続";
			this.buttonConnect.UseVisualStyleBackColor = true;
			this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
			// 
			// buttonGoto
			// 
			this.buttonGoto.Location = new System.Drawing.Point(12, 225);
			this.buttonGoto.Name = "buttonGoto";
			this.buttonGoto.Size = new System.Drawing.Size(85, 23);
			this.buttonGoto.TabIndex = 4;
			this.buttonGoto.Text = "導入";
			this.buttonGoto.UseVisualStyleBackColor = true;
			this.buttonGoto.Click += new System.EventHandler(this.buttonGoto_Click);
			// 
			// buttonSync
			// 
			this.buttonSync.Location = new System.Drawing.Point(103, 225);
			this.buttonSync.Name = "buttonSync";
			this.buttonSync.Size = new System.Drawing.Size(85, 23);
			this.buttonSync.TabIndex = 5;
			this.buttonSync.Text = "同期";
			this.buttonSync.UseVisualStyleBackColor = true;
			this.buttonSync.Click += new System.EventHandler(this.buttonSync_Click);
			// 
			// buttonUp
			// 
			this.buttonUp.Location = new System.Drawing.Point(230, 45);
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.Size = new System.Drawing.Size(30, 30);
			this.buttonUp.TabIndex = 6;
			this.buttonUp.UseVisualStyleBackColor = true;
			this.buttonUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonPad_MouseDown);
			this.buttonUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonPad_MouseUp);
			// 
			// buttonRight
			// 
			this.buttonRight.Location = new System.Drawing.Point(262, 77);
			this.buttonRight.Name = "buttonRight";
			this.buttonRight.Size = new System.Drawing.Size(30, 30);
			this.buttonRight.TabIndex = 7;
			this.buttonRight.UseVisualStyleBackColor = true;
			this.buttonRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonPad_MouseDown);
			this.buttonRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonPad_MouseUp);
			// 
			// buttonDown
			// 
			this.buttonDown.Location = new System.Drawing.Point(230, 109);
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.Size = new System.Drawing.Size(30, 30);
			this.buttonDown.TabIndex = 8;
			this.buttonDown.UseVisualStyleBackColor = true;
			this.buttonDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonPad_MouseDown);
			this.buttonDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonPad_MouseUp);
			// 
			// buttonLeft
			// 
			this.buttonLeft.Location = new System.Drawing.Point(198, 77);
			this.buttonLeft.Name = "buttonLeft";
			this.buttonLeft.Size = new System.Drawing.Size(30, 30);
			this.buttonLeft.TabIndex = 9;
			this.buttonLeft.UseVisualStyleBackColor = true;
			this.buttonLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonPad_MouseDown);
			this.buttonLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonPad_MouseUp);
			// 
			// comboBoxSpeed
			// 
			this.comboBoxSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSpeed.Items.AddRange(new object[] {
            "ガイド",
            "低速",
            "中速"});
			this.comboBoxSpeed.Location = new System.Drawing.Point(200, 145);
			this.comboBoxSpeed.Name = "comboBoxSpeed";
			this.comboBoxSpeed.Size = new System.Drawing.Size(90, 20);
			this.comboBoxSpeed.TabIndex = 10;
			// 
			// buttonAbort
			// 
			this.buttonAbort.Location = new System.Drawing.Point(200, 172);
			this.buttonAbort.Name = "buttonAbort";
			this.buttonAbort.Size = new System.Drawing.Size(90, 23);
			this.buttonAbort.TabIndex = 11;
			this.buttonAbort.Text = "停止";
			this.buttonAbort.UseVisualStyleBackColor = true;
			this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
			// 
			// buttonPark
			// 
			this.buttonPark.Location = new System.Drawing.Point(12, 260);
			this.buttonPark.Name = "buttonPark";
			this.buttonPark.Size = new System.Drawing.Size(85, 23);
			this.buttonPark.TabIndex = 12;
			this.buttonPark.Text = "パーク";
			this.buttonPark.UseVisualStyleBackColor = true;
			this.buttonPark.Click += new System.EventHandler(this.buttonPark_Click);
			// 
			// buttonUnpark
			// 
			this.buttonUnpark.Location = new System.Drawing.Point(103, 260);
			this.buttonUnpark.Name = "buttonUnpark";
			this.buttonUnpark.Size = new System.Drawing.Size(85, 23);
			this.buttonUnpark.TabIndex = 13;
			this.buttonUnpark.Text = "アンパーク";
			this.buttonUnpark.UseVisualStyleBackColor = true;
			this.buttonUnpark.Click += new System.EventHandler(this.buttonUnpark_Click);
			// 
			// buttonSetPark
			// 
			this.buttonSetPark.Location = new System.Drawing.Point(200, 225);
			this.buttonSetPark.Name = "buttonSetPark";
			this.buttonSetPark.Size = new System.Drawing.Size(90, 23);
			this.buttonSetPark.TabIndex = 14;
			this.buttonSetPark.Text = "パーク位置設定";
			this.buttonSetPark.UseVisualStyleBackColor = true;
			this.buttonSetPark.Click += new System.EventHandler(this.buttonSetPark_Click);
			// 
			// buttonHome
			// 
			this.buttonHome.Location = new System.Drawing.Point(200, 260);
			this.buttonHome.Name = "buttonHome";
			this.buttonHome.Size = new System.Drawing.Size(90, 23);
			this.buttonHome.TabIndex = 15;
			this.buttonHome.Text = "ホーム";
			this.buttonHome.UseVisualStyleBackColor = true;
			this.buttonHome.Click += new System.EventHandler(this.buttonHome_Click);
			// 
			// buttonSetup
			// 
			this.buttonSetup.Location = new System.Drawing.Point(12, 295);
			this.buttonSetup.Name = "buttonSetup";
			this.buttonSetup.Size = new System.Drawing.Size(85, 23);
			this.buttonSetup.TabIndex = 16;
			this.buttonSetup.Text = "設定";
			this.buttonSetup.UseVisualStyleBackColor = true;
			this.buttonSetup.Click += new System.EventHandler(this.buttonSetup_Click);
			// 
			// buttonAbout
			// 
			this.buttonAbout.Location = new System.Drawing.Point(103, 295);
			this.buttonAbout.Name = "buttonAbout";
			this.buttonAbout.Size = new System.Drawing.Size(85, 23);
			this.buttonAbout.TabIndex = 17;
			this.buttonAbout.Text = "About";
			this.buttonAbout.UseVisualStyleBackColor = true;
			this.buttonAbout.Click += new System.EventHandler(this.buttonAbout_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(302, 330);
			this.Controls.Add(this.buttonAbout);
			this.Controls.Add(this.buttonSetup);
			this.Controls.Add(this.buttonHome);
			this.Controls.Add(this.buttonSetPark);
			this.Controls.Add(this.buttonUnpark);
			this.Controls.Add(this.buttonPark);
			this.Controls.Add(this.buttonAbort);
			this.Controls.Add(this.comboBoxSpeed);
			this.Controls.Add(this.buttonLeft);
			this.Controls.Add(this.buttonDown);
			this.Controls.Add(this.buttonRight);
			this.Controls.Add(this.buttonUp);
			this.Controls.Add(this.buttonSync);
			this.Controls.Add(this.buttonGoto);
			this.Controls.Add(this.buttonConnect);
			this.Controls.Add(this.textBoxDec);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.textBoxRA);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.labelSide);
			this.Controls.Add(this.labelLST);
			this.Controls.Add(this.labelAltitude);
			this.Controls.Add(this.labelAzimuth);
			this.Controls.Add(this.labelDec);
			this.Controls.Add(this.labelRA);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "E-ZEUS";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		//----接続状態の表示
		private void driver_Connect(Object sender, bool connect, bool com)
		{
			if (connect)
			{
				buttonConnect.Text = "切断";
			}
			else
			{
				buttonConnect.Text = "接続";
			}
			// Polling runs only while connected.
			timer1.Enabled = connect;
			// The timer first fires one interval after being enabled, so this fills the labels at
			// once, including right after a disconnect.
			timer1_Tick(this, EventArgs.Empty);
		}

		//----Setupダイアログ
		private void driver_Setup(Object sender, EventArgs e)
		{
			SetupForm setup = new SetupForm(profile);
			if (setup.ShowDialog(this) == DialogResult.OK)
			{
				// The profile is passed back only on OK; a cancelled dialog writes nothing here.
				driver.SetProfile(profile);
			}
		}

		//----現在位置の表示
		private void timer1_Tick(object sender, EventArgs e)
		{
			labelRA.Text = Utility.ConvertRAToString(driver.RightAscension);
			labelDec.Text = Utility.ConvertDecToString(driver.Declination);
			labelAzimuth.Text = driver.Azimuth.ToString("F2");
			labelAltitude.Text = driver.Altitude.ToString("F2");
			labelLST.Text = Utility.ConvertRAToString(driver.LocalSiderealTime());
			// Any side other than TeleEast shows the west-side text.
			if (driver.GetSideOfPier() == TelescopeSide.TeleEast)
			{
				labelSide.Text = "東側";
			}
			else
			{
				labelSide.Text = "西側";
			}
		}

		private void buttonConnect_Click(object sender, EventArgs e)
		{
			if (driver.Connected)
			{
				driver.Disconnect();
				// Only the disconnect branch updates the button and timer here; the connect branch
				// calls nothing else in this form.
				driver_Connect(this, false, false);
			}
			else
			{
				driver.Connect();
			}
		}

		/// <summary>
		/// 目標の赤経（時）・赤緯（度）をドライバに渡す。数値でなければ警告して何も送らない。
		/// </summary>
		private bool SetTarget()
		{
			double ra, dec;
			// Parses with the current culture; if RA fails, Dec is not parsed, and neither is
			// sent.
			if (!double.TryParse(textBoxRA.Text, out ra) || !double.TryParse(textBoxDec.Text, out dec))
			{
				MessageBox.Show("赤経・赤緯には数値を入力してください。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			// Both are set before the caller runs GotoTarget or SyncTarget, which happens only
			// when this returns true.
			driver.SetTargetRA(ra);
			driver.SetTargetDec(dec);
			return true;
		}

		private void buttonGoto_Click(object sender, EventArgs e)
		{
			if (SetTarget())
			{
				driver.GotoTarget();
			}
		}

		private void buttonSync_Click(object sender, EventArgs e)
		{
			if (SetTarget())
			{
				driver.SyncTarget();
			}
		}

		//----ハンドパッド：押している間移動、離すと停止
		private void buttonPad_MouseDown(object sender, MouseEventArgs e)
		{
			// The cast binds before the addition, so selected index i becomes enum value i + 1,
			// e.g. index 0 gives value 1.
			MovePad(((Button)sender).Text, (TelescopeSpeed)comboBoxSpeed.SelectedIndex + 1);
		}

		private void buttonPad_MouseUp(object sender, MouseEventArgs e)
		{
			// Release sends the value one past Fast, in the same direction, instead of the
			// selected speed.
			MovePad(((Button)sender).Text, TelescopeSpeed.Fast + 1);
		}

		private void MovePad(string dir, TelescopeSpeed speed)
		{
			// Any other button text matches no case, so no call is made.
			switch (dir)
			{
				case "N":
					driver.MoveDec(TelescopeDirection.North, speed);
					break;
				case "S":
					driver.MoveDec(TelescopeDirection.South, speed);
					break;
				case "E":
					driver.MoveRA(TelescopeDirection.East, speed);
					break;
				case "W":
					driver.MoveRA(TelescopeDirection.West, speed);
					break;
			}
		}

		private void buttonAbort_Click(object sender, EventArgs e)
		{
			driver.AbortMove();
		}

		private void buttonPark_Click(object sender, EventArgs e)
		{
			driver.Parking(true);
		}

		private void buttonUnpark_Click(object sender, EventArgs e)
		{
			driver.Parking(false);
		}

		private void buttonSetPark_Click(object sender, EventArgs e)
		{
			driver.SetParkPos();
		}

		private void buttonHome_Click(object sender, EventArgs e)
		{
			driver.GotoHome();
		}

		private void buttonSetup_Click(object sender, EventArgs e)
		{
			driver.Setup();
		}

		private void buttonAbout_Click(object sender, EventArgs e)
		{
			new AboutPanel().ShowDialog();
		}

		//----終了時にプロファイルを保存して切断
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Disabling the timer first means no later tick polls the driver after DisconnectEnd.
			timer1.Enabled = false;
			// Saves on every close, whether or not setup was confirmed.
			driver.SetProfile(profile);
			driver.DisconnectEnd();
			// Removal with a new delegate works because delegates compare equal by target and
			// method.
			DriverLib.ConnectHandler -= new DriverLib.ConnectEventHandler(driver_Connect);
			DriverLib.SetupHandler -= new DriverLib.SetupEventHandler(driver_Setup);
		}
	}
}
