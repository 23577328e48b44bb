/*
 * Drives an RFID reader from a small form. On load it asks the reader library for a serial port
 * and puts it in the port box. Open opens that port and then a reader on it, Read asks for the UID
 * of a tag in the field, and Close shuts both down. All handlers share the one Reader object made
 * in the constructor, and both Close and closing the form shut the reader before the serial link.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CFReaderDLLWrapper;

namespace RF_ID_Demo_Net
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		public SYLARIA_CFReader Reader;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox CB_PORT;
		private System.Windows.Forms.Button BTN_OPEN;
		private System.Windows.Forms.Button BTN_READ;
		private System.Windows.Forms.Button BTN_CLOSE;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label ST_TYPE;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label ST_UID;
		private System.Windows.Forms.Label ST_STATUS;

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
			this.label1 = new System.Windows.Forms.Label();
			this.CB_PORT = new System.Windows.Forms.ComboBox();
			this.BTN_OPEN = new System.Windows.Forms.Button();
			this.BTN_READ = new System.Windows.Forms.Button();
			this.BTN_CLOSE = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.ST_TYPE = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.ST_UID = new System.Windows.Forms.Label();
			this.ST_STATUS = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 20);
			this.label1.Text = "Port";
			// 
			// CB_PORT
			// 
			this.CB_PORT.Location = new System.Drawing.Point(50, 9);
			this.CB_PORT.Name = "CB_PORT";
			this.CB_PORT.Size = new System.Drawing.Size(94, 23);
			this.CB_PORT.TabIndex = 0;
			// 
			// BTN_OPEN
			// 
			this.BTN_OPEN.Location = new System.Drawing.Point(150, 9);
			this.BTN_OPEN.Name = "BTN_OPEN";
			this.BTN_OPEN.Size = new System.Drawing.Size(82, 26);
			this.BTN_OPEN.TabIndex = 1;
			this.BTN_OPEN.Text = "Open";
			this.BTN_OPEN.Click += new System.EventHandler(this.BTN_OPEN_Click);
			// 
			// BTN_READ
			// 
			this.BTN_READ.Location = new System.Drawing.Point(150, 40);
			this.BTN_READ.Name = "BTN_READ";
			this.BTN_READ.Size = new System.Drawing.Size(82, 26);
			this.BTN_READ.TabIndex = 2;
			this.BTN_READ.Text = "Read";
			this.BTN_READ.Click += new System.EventHandler(this.BTN_READ_Click);
			// 
			// BTN_CLOSE
			// 
			this.BTN_CLOSE.Location = new System.Drawing.Point(150, 71);
			this.BTN_CLOSE.Name = "BTN_CLOSE";
			this.BTN_CLOSE.Size = new System.Drawing.Size(82, 26);
			this.BTN_CLOSE.TabIndex = 3;
			this.BTN_CLOSE.Text = "Close";
			this.BTN_CLOSE.Click += new System.EventHandler(this.BTN_CLOSE_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(6, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 20);
			this.label2.Text = "Type";
			// 
			// ST_TYPE
			// 
			this.ST_TYPE.Location = new System.Drawing.Point(50, 44);
			this.ST_TYPE.Name = "ST_TYPE";
			this.ST_TYPE.Size = new System.Drawing.Size(94, 40);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(6, 104);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 20);
			this.label3.Text = "UID";
			// 
			// ST_UID
			// 
			this.ST_UID.Location = new System.Drawing.Point(50, 104);
			this.ST_UID.Name = "ST_UID";
			this.ST_UID.Size = new System.Drawing.Size(182, 20);
			// 
			// ST_STATUS
			// 
			this.ST_STATUS.Location = new System.Drawing.Point(8, 234);
			this.ST_STATUS.Name = "ST_STATUS";
			this.ST_STATUS.Size = new System.Drawing.Size(224, 20);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(243, 266);
			this.Controls.Add(this.ST_STATUS);
			this.Controls.Add(this.ST_UID);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.ST_TYPE);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.BTN_CLOSE);
			this.Controls.Add(this.BTN_READ);
			this.Controls.Add(this.BTN_OPEN);
			this.Controls.Add(this.CB_PORT);
			this.Controls.Add(this.label1);
			this.Name = "Form1";
			this.Text = "RFID Demo for CF";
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

			Reader = new SYLARIA_CFReader();
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			string szPort = "";

			Reader.RDR_DetectSerialPort(ref szPort);
			// Only a detected port is added to the list, but Text is set either way, so when
			// detection leaves szPort empty the box starts blank.
			if(szPort != "")
			{
				CB_PORT.Items.Add(szPort);
			}
			CB_PORT.Text = szPort;
		}

		private void Form1_Closed(object sender, System.EventArgs e)
		{
			Reader.RDR_CloseReader();
			Reader.RDR_CloseComm();
		}

		private void BTN_OPEN_Click(object sender, System.EventArgs e)
		{
			SYLARIA_CFReader.presetSettings settings = new SYLARIA_CFReader.presetSettings();
			string szType = "";
			byte nReaderID;

			if(Reader.RDR_OpenComm(CB_PORT.Text, 0, settings) == 0)
			{
				ST_STATUS.Text = "Error-Open " + CB_PORT.Text;
				return;
			}
			nReaderID = Reader.RDR_DetectReader();
			// A reader ID of zero counts as no reader, and the || skips OpenReader for it. The
			// serial port opened above is closed again, so a failed Open leaves nothing open.
			if(nReaderID == 0 || Reader.RDR_OpenReader(nReaderID, 0) == 0)
			{
				Reader.RDR_CloseComm();
				ST_STATUS.Text = "Error-No Reader on " + CB_PORT.Text;
				return;
			}
			Reader.RDR_GetReaderType(ref szType);
			ST_TYPE.Text = szType;
			ST_STATUS.Text = "Opened " + CB_PORT.Text;
		}

		private void BTN_READ_Click(object sender, System.EventArgs e)
		{
			string szUID = "";

			// SELECT answers the UID of the next tag in the field, or an error when there is none.
			Reader.RDR_SendCommandGetData("SELECT", "", ref szUID);
			// An empty reply and one starting with ERR both show as none; any other reply is shown
			// as the UID.
			if(szUID == "" || szUID.StartsWith("ERR"))
			{
				ST_UID.Text = "none";
			}
			else
			{
				ST_UID.Text = szUID;
			}
		}

		private void BTN_CLOSE_Click(object sender, System.EventArgs e)
		{
			Reader.RDR_CloseReader();
			Reader.RDR_CloseComm();
			// ST_UID is not cleared, so the last UID read stays on screen after Close.
			ST_TYPE.Text = "";
			ST_STATUS.Text = "Closed";
		}
	}
}
