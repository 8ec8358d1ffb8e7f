using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TmmXpress
{
	/// <summary>
	/// Summary description for AboutDialog.
	/// </summary>
	public class AboutDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label AppNameLabel;
		private System.Windows.Forms.Label VersionInfoLabel;
		private System.Windows.Forms.Label CopyRightLabel;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.PictureBox pictureBox1;
		
		private System.Windows.Forms.Label AddInfoLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AboutDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Fill in labels.
		/// </summary>
		/// <param name="shortAppName">Application title for caption.</param>
		/// <param name="appName">Long name application for about info.</param>
		/// <param name="addInfo">Additional info for about info.</param>
		/// <param name="versionInfo">Version of the application</param>
		/// <param name="year">Year of the build</param>
		public void SetAboutInfo( String shortAppName, String appName, String addInfo,
							   String versionInfo, String year )
		{
			// The caption is built from the short name, e.g. "Tmm" gives "About Tmm".
			this.Text				= $"About {shortAppName}";
			AppNameLabel.Text	= appName;
			AddInfoLabel.Text   = addInfo;
			VersionInfoLabel.Text   = versionInfo;
			CopyRightLabel.Text = $"Copyright © {year} GarleRio Digital Video B.V.";
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			// Hiding rather than closing leaves the form undisposed by this handler, so
			// SetAboutInfo can be called on it again.
			this.Hide();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on the disposing path and only if the designer created
			// it, and base.Dispose runs in every case.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
			this.AppNameLabel = new System.Windows.Forms.Label();
			this.VersionInfoLabel = new System.Windows.Forms.Label();
			this.CopyRightLabel = new System.Windows.Forms.Label();
			this.OKButton = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.AddInfoLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// AppNameLabel
			// 
                this.AppNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.AppNameLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(15)))), ((int)(((byte)(64)))), ((int)(((byte)(143)))));
			this.AppNameLabel.Location = new System.Drawing.Point(7, 64);
			this.AppNameLabel.Name = "AppNameLabel";
			this.AppNameLabel.Size = new System.Drawing.Size(395, 20);
			this.AppNameLabel.TabIndex = 1;
			this.AppNameLabel.Text = "ISDB-Tmm App";
			// 
			// VersionInfoLabel
			// 
			this.VersionInfoLabel.Location = new System.Drawing.Point(12, 120);
			this.VersionInfoLabel.Name = "VersionInfoLabel";
			this.VersionInfoLabel.Size = new System.Drawing.Size(270, 13);
			this.VersionInfoLabel.TabIndex = 2;
			this.VersionInfoLabel.Text = "Version:";
			// 
			// CopyRightLabel
			// 
			this.CopyRightLabel.Location = new System.Drawing.Point(12, 139);
			this.CopyRightLabel.Name = "CopyRightLabel";
			this.CopyRightLabel.Size = new System.Drawing.Size(270, 19);
			this.CopyRightLabel.TabIndex = 3;
			this.CopyRightLabel.Text = "Copyright © 2014-2017 GarleRio Digital Video B.V.";
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(327, 12);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 4;
			this.OKButton.Text = "OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(120, 27);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			// 
			// AddInfoLabel
			// 
                this.AddInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.AddInfoLabel.ForeColor = System.Drawing.Color.Red;
			this.AddInfoLabel.Location = new System.Drawing.Point(7, 87);
			this.AddInfoLabel.Name = "AddInfoLabel";
			this.AddInfoLabel.Size = new System.Drawing.Size(395, 20);
			this.AddInfoLabel.TabIndex = 1;
			this.AddInfoLabel.Text = "ISDB-Tmm App";
			// 
			// AboutDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(414, 167);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.CopyRightLabel);
			this.Controls.Add(this.VersionInfoLabel);
			this.Controls.Add(this.AddInfoLabel);
			this.Controls.Add(this.AppNameLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.ShowIcon = false;
			this.Text = "About <ShortAppName>";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
