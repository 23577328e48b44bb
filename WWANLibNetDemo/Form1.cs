/*
 * Drives a wireless radio from a form: voice calls, SMS, the device's own phone number and a
 * dial-up data link. The constructor creates the radio, hooks its notifications and creates the
 * message window; Form1_Load then initializes the radio and Form1_Closed deinitializes it. Each
 * button calls one radio method and reports in ST_STATUS, which the call notifications and dial-up
 * events also write, so whichever came last is what shows. Dial-up is two-step: DialUp starts it,
 * and its outcome is decoded in OnRasEvent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace WWANLibNetDemo
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The one radio instance, made in the constructor, that the handlers call.
		/// </summary>
		public WWANLibNet.WWAN Radio;

		System.Windows.Forms.Form parentForm;

		/// <summary>
		/// Built with this form as its argument; its Hwnd is the window handle DialUp is given.
		/// </summary>
		private CDMAMsgWnd MsgWnd;

		private System.Windows.Forms.Button BTN_MYNUM;
		private System.Windows.Forms.TextBox TB_DEST_NUM;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label ST_MYNUM;
		private System.Windows.Forms.TextBox TB_DATA;
		private System.Windows.Forms.Button BTN_MAKEUP;
		private System.Windows.Forms.Button BTN_HANGUP;
		private System.Windows.Forms.Button BTN_ANSWER;
		private System.Windows.Forms.Button BTN_SEND_SMS;
		private System.Windows.Forms.Label ST_STATUS;
		private System.Windows.Forms.Button BTN_RAS_HANGUP;
		private System.Windows.Forms.Button BTN_RAS_STATE;
		private System.Windows.Forms.Button BTN_RAS_CONNECT;
		private System.Windows.Forms.Label label2;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.BTN_MYNUM = new System.Windows.Forms.Button();
			this.TB_DEST_NUM = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ST_MYNUM = new System.Windows.Forms.Label();
			this.TB_DATA = new System.Windows.Forms.TextBox();
			this.BTN_MAKEUP = new System.Windows.Forms.Button();
			this.BTN_HANGUP = new System.Windows.Forms.Button();
			this.BTN_ANSWER = new System.Windows.Forms.Button();
			this.BTN_SEND_SMS = new System.Windows.Forms.Button();
			this.ST_STATUS = new System.Windows.Forms.Label();
			this.BTN_RAS_HANGUP = new System.Windows.Forms.Button();
			this.BTN_RAS_STATE = new System.Windows.Forms.Button();
			this.BTN_RAS_CONNECT = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// BTN_MYNUM
			// 
			this.BTN_MYNUM.Location = new System.Drawing.Point(8, 39);
			this.BTN_MYNUM.Name = "BTN_MYNUM";
			this.BTN_MYNUM.Size = new System.Drawing.Size(58, 20);
			this.BTN_MYNUM.TabIndex = 0;
			this.BTN_MYNUM.Text = "My Num";
			this.BTN_MYNUM.Click += new System.EventHandler(this.BTN_MYNUM_Click);
			// 
			// TB_DEST_NUM
			// 
			this.TB_DEST_NUM.Location = new System.Drawing.Point(58, 9);
			this.TB_DEST_NUM.Name = "TB_DEST_NUM";
			this.TB_DEST_NUM.Size = new System.Drawing.Size(86, 23);
			this.TB_DEST_NUM.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(49, 20);
			this.label1.Text = "D.Num";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// ST_MYNUM
			// 
			this.ST_MYNUM.Location = new System.Drawing.Point(69, 41);
			this.ST_MYNUM.Name = "ST_MYNUM";
			this.ST_MYNUM.Size = new System.Drawing.Size(85, 20);
			// 
			// TB_DATA
			// 
			this.TB_DATA.Location = new System.Drawing.Point(8, 65);
			this.TB_DATA.Multiline = true;
			this.TB_DATA.Name = "TB_DATA";
			this.TB_DATA.Size = new System.Drawing.Size(136, 157);
			this.TB_DATA.TabIndex = 4;
			// 
			// BTN_MAKEUP
			// 
			this.BTN_MAKEUP.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(192)));
			this.BTN_MAKEUP.Location = new System.Drawing.Point(150, 9);
			this.BTN_MAKEUP.Name = "BTN_MAKEUP";
			this.BTN_MAKEUP.Size = new System.Drawing.Size(82, 26);
			this.BTN_MAKEUP.TabIndex = 5;
			this.BTN_MAKEUP.Text = "Call";
			this.BTN_MAKEUP.Click += new System.EventHandler(this.BTN_MAKEUP_Click);
			// 
			// BTN_HANGUP
			// 
			this.BTN_HANGUP.Location = new System.Drawing.Point(150, 40);
			this.BTN_HANGUP.Name = "BTN_HANGUP";
			this.BTN_HANGUP.Size = new System.Drawing.Size(82, 26);
			this.BTN_HANGUP.TabIndex = 6;
			this.BTN_HANGUP.Text = "End";
			this.BTN_HANGUP.Click += new System.EventHandler(this.BTN_HANGUP_Click);
			// 
			// BTN_ANSWER
			// 
			this.BTN_ANSWER.Location = new System.Drawing.Point(150, 71);
			this.BTN_ANSWER.Name = "BTN_ANSWER";
			this.BTN_ANSWER.Size = new System.Drawing.Size(82, 26);
			this.BTN_ANSWER.TabIndex = 7;
			this.BTN_ANSWER.Text = "Answer";
			this.BTN_ANSWER.Click += new System.EventHandler(this.BTN_ANSWER_Click);
			// 
			// BTN_SEND_SMS
			// 
			this.BTN_SEND_SMS.Location = new System.Drawing.Point(150, 103);
			this.BTN_SEND_SMS.Name = "BTN_SEND_SMS";
			this.BTN_SEND_SMS.Size = new System.Drawing.Size(82, 26);
			this.BTN_SEND_SMS.TabIndex = 8;
			this.BTN_SEND_SMS.Text = "Send SMS";
			this.BTN_SEND_SMS.Click += new System.EventHandler(this.BTN_SEND_SMS_Click);
			// 
			// ST_STATUS
			// 
			this.ST_STATUS.Location = new System.Drawing.Point(8, 234);
			this.ST_STATUS.Name = "ST_STATUS";
			this.ST_STATUS.Size = new System.Drawing.Size(224, 20);
			this.ST_STATUS.ParentChanged += new System.EventHandler(this.ST_STATUS_ParentChanged);
			// 
			// BTN_RAS_HANGUP
			// 
			this.BTN_RAS_HANGUP.Location = new System.Drawing.Point(150, 196);
			this.BTN_RAS_HANGUP.Name = "BTN_RAS_HANGUP";
			this.BTN_RAS_HANGUP.Size = new System.Drawing.Size(82, 26);
			this.BTN_RAS_HANGUP.TabIndex = 16;
			this.BTN_RAS_HANGUP.Text = "Ras Hangup";
			this.BTN_RAS_HANGUP.Click += new System.EventHandler(this.BTN_RAS_HANGUP_Click);
			// 
			// BTN_RAS_STATE
			// 
			this.BTN_RAS_STATE.Location = new System.Drawing.Point(150, 134);
			this.BTN_RAS_STATE.Name = "BTN_RAS_STATE";
			this.BTN_RAS_STATE.Size = new System.Drawing.Size(82, 26);
			this.BTN_RAS_STATE.TabIndex = 15;
			this.BTN_RAS_STATE.Text = "Ras State";
			this.BTN_RAS_STATE.Click += new System.EventHandler(this.BTN_RAS_STATE_Click);
			// 
			// BTN_RAS_CONNECT
			// 
			this.BTN_RAS_CONNECT.Location = new System.Drawing.Point(150, 165);
			this.BTN_RAS_CONNECT.Name = "BTN_RAS_CONNECT";
			this.BTN_RAS_CONNECT.Size = new System.Drawing.Size(82, 26);
			this.BTN_RAS_CONNECT.TabIndex = 14;
			this.BTN_RAS_CONNECT.Text = "Ras Connect";
			this.BTN_RAS_CONNECT.Click += new System.EventHandler(this.BTN_RAS_CONNECT_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(179, 236);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(52, 29);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(243, 266);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.BTN_RAS_HANGUP);
			this.Controls.Add(this.BTN_RAS_STATE);
			this.Controls.Add(this.BTN_RAS_CONNECT);
			this.Controls.Add(this.ST_STATUS);
			this.Controls.Add(this.BTN_SEND_SMS);
			this.Controls.Add(this.BTN_ANSWER);
			this.Controls.Add(this.BTN_HANGUP);
			this.Controls.Add(this.BTN_MAKEUP);
			this.Controls.Add(this.TB_DATA);
			this.Controls.Add(this.ST_MYNUM);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.TB_DEST_NUM);
			this.Controls.Add(this.BTN_MYNUM);
			this.Name = "Form1";
			this.Text = "WWANLib Demo for CF";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Closed += new System.EventHandler(this.Form1_Closed);
			this.ResumeLayout(false);
		}
		
		#endregion

		public Form1()
		{
			// 
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Get Parent Form
			//
			parentForm = (System.Windows.Forms.Form)this.TopLevelControl;

			//
			// Create WWAN CLass
			//
			Radio = new WWANLibNet.WWAN();

			// Handlers are attached before Initialize runs in Form1_Load, so no notification from
			// the radio is missed.
			Radio.IncommingCallNoti += new WWANLibNet.IncommingCallDelegate(OnIncommingCallNoti);
			Radio.EndCallNoti += new WWANLibNet.EndCallDelegate(OnEndCallNoti);
			Radio.ConnectedCallNoti += new WWANLibNet.ConnectedCallDelegate(OnConnectedCallNoti);
			Radio.NewSMSNoti += new WWANLibNet.NewSMSDelegate(OnNewSMSNoti);

			// Created here so its Hwnd exists before Ras Connect passes it to DialUp.
			MsgWnd = new CDMAMsgWnd(this);
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			int nRetVal;

			nRetVal = Radio.Initialize();
			// Any result other than RESULT_OK disposes the form before it is shown.
			if(nRetVal != WWANLibNet.WWAN.RESULT_OK)
			{
				Dispose(true);
			}
		}

		private void Form1_Closed(object sender, System.EventArgs e)
		{
			// Pairs with Radio.Initialize in Form1_Load.
			Radio.Deinitialize();
		}

		/// <summary>
		/// The three call handlers only set the status text; no call state is kept on the form.
		/// </summary>
		private void OnIncommingCallNoti()
		{
			ST_STATUS.Text = "Incomming Voice Call";
		}

		private void OnEndCallNoti()
		{
			ST_STATUS.Text = "Ended Voice Call";
		}

		private void OnConnectedCallNoti()
		{
			ST_STATUS.Text = "Connected Voice Call";
		}

		/// <summary>
		/// nIndex goes straight to ReadMessage. The message box is modal, so it blocks this thread
		/// until dismissed.
		/// </summary>
		private void OnNewSMSNoti( int nIndex )
		{
			string szNoti;
			WWANLibNet.WWANRECVSMS smsInfo;
			smsInfo = new WWANLibNet.WWANRECVSMS();
			
			// The result of ReadMessage is not checked; the text below is built from whatever
			// smsInfo holds after the call.
			Radio.ReadMessage( nIndex, ref smsInfo);

			szNoti = "Phone Number : " + smsInfo.szNumber + "\r\n" + 
				"Date Time : " + smsInfo.szDateTime + "\r\n" + 
				"Message :\r\n" + smsInfo.szMessage;

			System.Windows.Forms.MessageBox.Show(szNoti); 
		}

		private void BTN_MYNUM_Click(object sender, System.EventArgs e)
		{
			// A capacity of 50 sets the buffer size GetPhoneNumber fills.
			StringBuilder MyNumber = new StringBuilder(50);

			Radio.GetPhoneNumber( MyNumber );
			// Send SMS later reads this label as the sender number.
			ST_MYNUM.Text = MyNumber.ToString();
		}

		private void BTN_MAKEUP_Click(object sender, System.EventArgs e)
		{
			int nRetVal;

			// The destination is passed as typed; the same box also serves as the SMS recipient.
			nRetVal = Radio.MakeupCall( TB_DEST_NUM.Text );
			if(nRetVal == WWANLibNet.WWAN.RESULT_OK) 
			{
				ST_STATUS.Text = "Success MakeupCall()";
			}
			else
			{
				// Shows the raw return code, for example "Error-0".
				ST_STATUS.Text = "Error-" + nRetVal;
			}
		}

		private void BTN_HANGUP_Click(object sender, System.EventArgs e)
		{
			int nRetVal;
			
			nRetVal = Radio.HangupCall();
			// On failure the status keeps its previous text.
			if(nRetVal == WWANLibNet.WWAN.RESULT_OK)
			{
				ST_STATUS.Text = "Success HangupCall()";
			}
		}

		private void BTN_ANSWER_Click(object sender, System.EventArgs e)
		{
			int nRetVal;

			// As with End, a failed answer leaves the status text unchanged.
			nRetVal = Radio.AnswerCall();
			if(nRetVal == WWANLibNet.WWAN.RESULT_OK)
			{
				ST_STATUS.Text = "Success AnswerCall()";
			}
		}

		private void BTN_SEND_SMS_Click(object sender, System.EventArgs e)
		{
			int nRetVal;

			// ST_MYNUM is empty until My Num has been pressed, so an empty sender number is sent
			// before that.
			nRetVal = Radio.SendMessage( TB_DEST_NUM.Text, ST_MYNUM.Text, TB_DATA.Text);
			if(nRetVal == WWANLibNet.WWAN.RESULT_OK)
			{
				ST_STATUS.Text = "Success SendMessage()";
			}
		}

		private void BTN_RAS_STATE_Click(object sender, System.EventArgs e)
		{
			uint nRetVal = 0;
			
			// Codes are compared as raw numbers, for example 8192 gives Ras Connected and 5 gives
			// Ras Status - 5.
			nRetVal = Radio.GetRasState();
			// Only these two codes get a name. Any other code is shown raw.
			if (nRetVal == 8193)
			{
				ST_STATUS.Text = "Ras Disconnected";
			}
			else if (nRetVal == 8192)
			{
				ST_STATUS.Text = "Ras Connected";
			}
			else
			{
				ST_STATUS.Text = "Ras Status - " + nRetVal;
			}
		}

		private void BTN_RAS_CONNECT_Click(object sender, System.EventArgs e)
		{
			// Every argument but the window handle is a fixed literal, so those values can only be
			// changed here.
			uint nRetVal = 0;

			nRetVal = Radio.DialUp( MsgWnd.Hwnd, "*98#", "sktelecom", "", "인터넷" );
			
			// Zero only means dialing started. Progress and the final result arrive later through
			// OnRasEvent.
			if( nRetVal != 0 )
			{
				ST_STATUS.Text = "DialUp Err- " + nRetVal;
			}
			else
			{
				ST_STATUS.Text = "Ras Connecting";
			}
		}

		private void BTN_RAS_HANGUP_Click(object sender, System.EventArgs e)
		{
			bool nRes = false;

			// A false result leaves the status text unchanged.
			nRes = Radio.HangUpRas();

			if(nRes == true)
			{
				ST_STATUS.Text = "Disconnected";
			}
		}

		/// <summary>
		/// Called from CDMAMsgWnd.WndProc, which ignores the return value. HandleRasEvent writes
		/// the state text into the 128-character buffer.
		/// </summary>
		public bool OnRasEvent(int wParam, int lParam)
		{
			// A fresh buffer per event keeps text from an earlier event from showing again.
			StringBuilder szRasState =  new StringBuilder(128);

			Radio.HandleRasEvent(wParam, lParam, szRasState );
			// This replaces any call or button status, so after a dial-up event the label shows
			// the text HandleRasEvent wrote.
			ST_STATUS.Text = szRasState.ToString();

			return true;
		}

		private void ST_STATUS_ParentChanged(object sender, System.EventArgs e)
		{

		}
	}
}
