using System;
using System.Windows.Forms;

namespace FontBMP
{
	/// <summary>
	/// The preview window. MainForm keeps one instance and shows it again for every preview, so
	/// closing the window only hides it. The picture scrolls when the sheet is larger than the window.
	/// </summary>
	public class PrevWin : System.Windows.Forms.Form
	{
		public System.Windows.Forms.PictureBox picPreview;

		public PrevWin()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.picPreview = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
			this.SuspendLayout();
			// 
			// picPreview
			// 
			this.picPreview.Location = new System.Drawing.Point(0, 0);
			this.picPreview.Name = "picPreview";
			this.picPreview.Size = new System.Drawing.Size(100, 50);
			this.picPreview.TabIndex = 0;
			this.picPreview.TabStop = false;
			// 
			// PrevWin
			// 
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 320);
			this.Controls.Add(this.picPreview);
			this.Name = "PrevWin";
			this.Text = "プレビュー";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrevWin_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
			this.ResumeLayout(false);
		}

		private void PrevWin_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				this.Hide();
			}
		}
	}
}
