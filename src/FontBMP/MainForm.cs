/*
 * Renders typed text into one image sheet, with each character in a fixed-size cell, then shows
 * the sheet in a preview window and can save it as PNG. CreateFontGraphics splits the text into
 * rows and copies the fill, gradient, image and outline settings from the controls into fields. It
 * then selects a GDI font into a device context and calls GetLetterBitmap once per cell.
 * GetLetterBitmap fetches a grayscale glyph with GetGlyphOutline, centres it, turns it into
 * coverage values from 0 to 255, colours it and adds an outline. Those fields must be set before
 * GetLetterBitmap runs. GetLetterRect measures the widest advance and the font height so the size
 * calculation can choose a cell size.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FontBMP
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// One preview window shared by every render; each render replaces its image, and it is
		/// shown only when not already visible.
		/// </summary>
		static PrevWin PW = new PrevWin();
		/// <summary>
		/// Copied from cmbColor for each render: 0 solid, 1 gradient, 2 image; image falls back to
		/// 0 when no usable file is set.
		/// </summary>
		private int FillStyle;
		/// <summary>
		/// Outline radius in pixels; 0 means glyph edges keep partial alpha instead of blending
		/// into the outline colour.
		/// </summary>
		private int OutlineSize;
		/// <summary>
		/// 0 grades top to bottom, 1 grades left to right.
		/// </summary>
		private int GradDirection;
		/// <summary>
		/// FC1 is the solid or first gradient colour, FC2 the second gradient colour, OC the
		/// outline colour.
		/// </summary>
		private Color FC1, FC2, OC;
		/// <summary>
		/// BGRA pixels of the fill image drawn into one cell (tw*th*4 bytes), so every cell gets
		/// the same image; read only when FillStyle is 2.
		/// </summary>
		private byte[] ColBuf;

		#region 自動生成コード

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.ComboBox cmbFont;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numFontSize;
		private System.Windows.Forms.TextBox txtLetters;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnTemp;
		private System.Windows.Forms.Button btnPreview;
		private System.Windows.Forms.NumericUpDown numWidth;
		private System.Windows.Forms.NumericUpDown numHeight;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnCalc;
		private System.Windows.Forms.NumericUpDown numMargin;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox grpSize;
		private System.Windows.Forms.GroupBox grpFill;
		private System.Windows.Forms.Panel pnlColor;
		private System.Windows.Forms.ComboBox cmbColor;
		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.Button btnColor;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.PictureBox picColor;
		private System.Windows.Forms.Panel pnlGrad;
		private System.Windows.Forms.PictureBox picGrad1;
		private System.Windows.Forms.Label lblGrad1;
		private System.Windows.Forms.Button btnGrad1;
		private System.Windows.Forms.PictureBox picGrad2;
		private System.Windows.Forms.Label lblGrad2;
		private System.Windows.Forms.Button btnGrad2;
		private System.Windows.Forms.Panel pnlImage;
		private System.Windows.Forms.PictureBox picImage;
		private System.Windows.Forms.Label lblImage;
		private System.Windows.Forms.Button btnImage;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.RadioButton radHorizontal;
		private System.Windows.Forms.RadioButton radVertical;
		private System.Windows.Forms.GroupBox grpOutline;
		private System.Windows.Forms.NumericUpDown numOutline;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button btnOutline;
		private System.Windows.Forms.PictureBox picOutline;
		private System.Windows.Forms.Label lblOutline;
		private System.Windows.Forms.Button butSave;
		private System.Windows.Forms.CheckBox chkAdjust;
		private System.Windows.Forms.CheckBox chkMargin;

		/// <summary>
		/// Windows Forms and its common dialogs need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The numeric bounds set here (cell width and height 8–128, margin and outline 0–16, font
		/// size at least 5) are the limits btnCalc_Click clamps to.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbFont = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.numFontSize = new System.Windows.Forms.NumericUpDown();
			this.txtLetters = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnTemp = new System.Windows.Forms.Button();
			this.btnPreview = new System.Windows.Forms.Button();
			this.numWidth = new System.Windows.Forms.NumericUpDown();
			this.numHeight = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.btnCalc = new System.Windows.Forms.Button();
			this.numMargin = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.grpSize = new System.Windows.Forms.GroupBox();
			this.grpFill = new System.Windows.Forms.GroupBox();
			this.pnlGrad = new System.Windows.Forms.Panel();
			this.chkMargin = new System.Windows.Forms.CheckBox();
			this.radHorizontal = new System.Windows.Forms.RadioButton();
			this.radVertical = new System.Windows.Forms.RadioButton();
			this.picGrad2 = new System.Windows.Forms.PictureBox();
			this.picGrad1 = new System.Windows.Forms.PictureBox();
			this.lblGrad2 = new System.Windows.Forms.Label();
			this.lblGrad1 = new System.Windows.Forms.Label();
			this.btnGrad2 = new System.Windows.Forms.Button();
			this.btnGrad1 = new System.Windows.Forms.Button();
			this.pnlImage = new System.Windows.Forms.Panel();
			this.chkAdjust = new System.Windows.Forms.CheckBox();
			this.picImage = new System.Windows.Forms.PictureBox();
			this.lblImage = new System.Windows.Forms.Label();
			this.btnImage = new System.Windows.Forms.Button();
			this.cmbColor = new System.Windows.Forms.ComboBox();
			this.pnlColor = new System.Windows.Forms.Panel();
			this.picColor = new System.Windows.Forms.PictureBox();
			this.lblColor = new System.Windows.Forms.Label();
			this.btnColor = new System.Windows.Forms.Button();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.grpOutline = new System.Windows.Forms.GroupBox();
			this.numOutline = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.btnOutline = new System.Windows.Forms.Button();
			this.picOutline = new System.Windows.Forms.PictureBox();
			this.lblOutline = new System.Windows.Forms.Label();
			this.butSave = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numFontSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numMargin)).BeginInit();
			this.grpSize.SuspendLayout();
			this.grpFill.SuspendLayout();
			this.pnlGrad.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picGrad2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picGrad1)).BeginInit();
			this.pnlImage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
			this.pnlColor.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picColor)).BeginInit();
			this.grpOutline.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numOutline)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picOutline)).BeginInit();
			this.SuspendLayout();
			// 
			// cmbFont
			// 
			this.cmbFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFont.FormattingEnabled = true;
			this.cmbFont.Location = new System.Drawing.Point(19, 39);
			this.cmbFont.Name = "cmbFont";
			this.cmbFont.Size = new System.Drawing.Size(144, 20);
			this.cmbFont.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(17, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 12);
			this.label1.TabIndex = 1;
			this.label1.Text = "フォント名";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(17, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(67, 12);
			this.label2.TabIndex = 1;
			this.label2.Text = "フォントサイズ";
			// 
			// numFontSize
			// 
			this.numFontSize.Location = new System.Drawing.Point(19, 87);
			this.numFontSize.Minimum = new decimal(new Int32[] {
			5,
			0,
			0,
			0});
			this.numFontSize.Name = "numFontSize";
			this.numFontSize.Size = new System.Drawing.Size(65, 19);
			this.numFontSize.TabIndex = 1;
			this.numFontSize.Value = new decimal(new Int32[] {
			15,
			0,
			0,
			0});
			// 
			// txtLetters
			// 
			this.txtLetters.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
			this.txtLetters.Location = new System.Drawing.Point(12, 41);
			this.txtLetters.Multiline = true;
			this.txtLetters.Name = "txtLetters";
			this.txtLetters.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtLetters.Size = new System.Drawing.Size(247, 97);
			this.txtLetters.TabIndex = 4;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(10, 7);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(41, 12);
			this.label3.TabIndex = 1;
			this.label3.Text = "テキスト";
			// 
			// btnTemp
			// 
			this.btnTemp.Location = new System.Drawing.Point(57, 7);
			this.btnTemp.Name = "btnTemp";
			this.btnTemp.Size = new System.Drawing.Size(75, 28);
			this.btnTemp.TabIndex = 5;
			this.btnTemp.Text = "テンプレ";
			this.btnTemp.UseVisualStyleBackColor = true;
			this.btnTemp.Click += new System.EventHandler(this.btnTemp_Click);
			// 
			// btnPreview
			// 
			this.btnPreview.Location = new System.Drawing.Point(365, 36);
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.Size = new System.Drawing.Size(75, 28);
			this.btnPreview.TabIndex = 4;
			this.btnPreview.Text = "プレビュー";
			this.btnPreview.UseVisualStyleBackColor = true;
			this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
			// 
			// numWidth
			// 
			this.numWidth.Location = new System.Drawing.Point(19, 134);
			this.numWidth.Maximum = new decimal(new Int32[] {
			128,
			0,
			0,
			0});
			this.numWidth.Minimum = new decimal(new Int32[] {
			8,
			0,
			0,
			0});
			this.numWidth.Name = "numWidth";
			this.numWidth.Size = new System.Drawing.Size(63, 19);
			this.numWidth.TabIndex = 2;
			this.numWidth.Value = new decimal(new Int32[] {
			16,
			0,
			0,
			0});
			// 
			// numHeight
			// 
			this.numHeight.Location = new System.Drawing.Point(88, 134);
			this.numHeight.Maximum = new decimal(new Int32[] {
			128,
			0,
			0,
			0});
			this.numHeight.Minimum = new decimal(new Int32[] {
			8,
			0,
			0,
			0});
			this.numHeight.Name = "numHeight";
			this.numHeight.Size = new System.Drawing.Size(63, 19);
			this.numHeight.TabIndex = 3;
			this.numHeight.Value = new decimal(new Int32[] {
			16,
			0,
			0,
			0});
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(17, 119);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(110, 12);
			this.label4.TabIndex = 1;
			this.label4.Text = "1文字あたりの幅・高さ";
			// 
			// btnCalc
			// 
			this.btnCalc.Location = new System.Drawing.Point(88, 168);
			this.btnCalc.Name = "btnCalc";
			this.btnCalc.Size = new System.Drawing.Size(75, 28);
			this.btnCalc.TabIndex = 4;
			this.btnCalc.Text = "サイズ計算";
			this.btnCalc.UseVisualStyleBackColor = true;
			this.btnCalc.Click += new System.EventHandler(this.btnCalc_Click);
			// 
			// numMargin
			// 
			this.numMargin.Location = new System.Drawing.Point(19, 177);
			this.numMargin.Maximum = new decimal(new Int32[] {
			16,
			0,
			0,
			0});
			this.numMargin.Name = "numMargin";
			this.numMargin.Size = new System.Drawing.Size(63, 19);
			this.numMargin.TabIndex = 2;
			this.numMargin.Value = new decimal(new Int32[] {
			4,
			0,
			0,
			0});
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(19, 162);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(29, 12);
			this.label5.TabIndex = 1;
			this.label5.Text = "余白";
			// 
			// grpSize
			// 
			this.grpSize.Controls.Add(this.label2);
			this.grpSize.Controls.Add(this.numHeight);
			this.grpSize.Controls.Add(this.label4);
			this.grpSize.Controls.Add(this.numMargin);
			this.grpSize.Controls.Add(this.label5);
			this.grpSize.Controls.Add(this.numWidth);
			this.grpSize.Controls.Add(this.label1);
			this.grpSize.Controls.Add(this.numFontSize);
			this.grpSize.Controls.Add(this.cmbFont);
			this.grpSize.Controls.Add(this.btnCalc);
			this.grpSize.Location = new System.Drawing.Point(12, 144);
			this.grpSize.Name = "grpSize";
			this.grpSize.Size = new System.Drawing.Size(178, 205);
			this.grpSize.TabIndex = 6;
			this.grpSize.TabStop = false;
			this.grpSize.Text = "フォント・サイズ指定";
			// 
			// grpFill
			// 
			this.grpFill.Controls.Add(this.pnlGrad);
			this.grpFill.Controls.Add(this.pnlImage);
			this.grpFill.Controls.Add(this.cmbColor);
			this.grpFill.Controls.Add(this.pnlColor);
			this.grpFill.Location = new System.Drawing.Point(195, 144);
			this.grpFill.Name = "grpFill";
			this.grpFill.Size = new System.Drawing.Size(153, 205);
			this.grpFill.TabIndex = 7;
			this.grpFill.TabStop = false;
			this.grpFill.Text = "文字色";
			// 
			// pnlGrad
			// 
			this.pnlGrad.Controls.Add(this.chkMargin);
			this.pnlGrad.Controls.Add(this.radHorizontal);
			this.pnlGrad.Controls.Add(this.radVertical);
			this.pnlGrad.Controls.Add(this.picGrad2);
			this.pnlGrad.Controls.Add(this.picGrad1);
			this.pnlGrad.Controls.Add(this.lblGrad2);
			this.pnlGrad.Controls.Add(this.lblGrad1);
			this.pnlGrad.Controls.Add(this.btnGrad2);
			this.pnlGrad.Controls.Add(this.btnGrad1);
			this.pnlGrad.Location = new System.Drawing.Point(3, 39);
			this.pnlGrad.Name = "pnlGrad";
			this.pnlGrad.Size = new System.Drawing.Size(141, 147);
			this.pnlGrad.TabIndex = 0;
			// 
			// chkMargin
			// 
			this.chkMargin.AutoSize = true;
			this.chkMargin.Location = new System.Drawing.Point(9, 123);
			this.chkMargin.Name = "chkMargin";
			this.chkMargin.Size = new System.Drawing.Size(88, 16);
			this.chkMargin.TabIndex = 4;
			this.chkMargin.Text = "余白分は除く";
			this.chkMargin.UseVisualStyleBackColor = true;
			// 
			// radHorizontal
			// 
			this.radHorizontal.AutoSize = true;
			this.radHorizontal.Location = new System.Drawing.Point(67, 106);
			this.radHorizontal.Name = "radHorizontal";
			this.radHorizontal.Size = new System.Drawing.Size(47, 16);
			this.radHorizontal.TabIndex = 3;
			this.radHorizontal.Text = "左右";
			this.radHorizontal.UseVisualStyleBackColor = true;
			// 
			// radVertical
			// 
			this.radVertical.AutoSize = true;
			this.radVertical.Checked = true;
			this.radVertical.Location = new System.Drawing.Point(7, 106);
			this.radVertical.Name = "radVertical";
			this.radVertical.Size = new System.Drawing.Size(47, 16);
			this.radVertical.TabIndex = 3;
			this.radVertical.TabStop = true;
			this.radVertical.Text = "上下";
			this.radVertical.UseVisualStyleBackColor = true;
			// 
			// picGrad2
			// 
			this.picGrad2.BackColor = System.Drawing.Color.Black;
			this.picGrad2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picGrad2.Location = new System.Drawing.Point(69, 74);
			this.picGrad2.Name = "picGrad2";
			this.picGrad2.Size = new System.Drawing.Size(63, 24);
			this.picGrad2.TabIndex = 2;
			this.picGrad2.TabStop = false;
			// 
			// picGrad1
			// 
			this.picGrad1.BackColor = System.Drawing.Color.White;
			this.picGrad1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picGrad1.Location = new System.Drawing.Point(5, 74);
			this.picGrad1.Name = "picGrad1";
			this.picGrad1.Size = new System.Drawing.Size(63, 24);
			this.picGrad1.TabIndex = 2;
			this.picGrad1.TabStop = false;
			// 
			// lblGrad2
			// 
			this.lblGrad2.AutoSize = true;
			this.lblGrad2.Location = new System.Drawing.Point(67, 59);
			this.lblGrad2.Name = "lblGrad2";
			this.lblGrad2.Size = new System.Drawing.Size(47, 12);
			this.lblGrad2.TabIndex = 1;
			this.lblGrad2.Text = "#000000";
			// 
			// lblGrad1
			// 
			this.lblGrad1.AutoSize = true;
			this.lblGrad1.Location = new System.Drawing.Point(3, 59);
			this.lblGrad1.Name = "lblGrad1";
			this.lblGrad1.Size = new System.Drawing.Size(53, 12);
			this.lblGrad1.TabIndex = 1;
			this.lblGrad1.Text = "#FFFFFF";
			// 
			// btnGrad2
			// 
			this.btnGrad2.Location = new System.Drawing.Point(69, 11);
			this.btnGrad2.Name = "btnGrad2";
			this.btnGrad2.Size = new System.Drawing.Size(63, 30);
			this.btnGrad2.TabIndex = 0;
			this.btnGrad2.Text = "色選択2";
			this.btnGrad2.UseVisualStyleBackColor = true;
			this.btnGrad2.Click += new System.EventHandler(this.btnGrad2_Click);
			// 
			// btnGrad1
			// 
			this.btnGrad1.Location = new System.Drawing.Point(5, 11);
			this.btnGrad1.Name = "btnGrad1";
			this.btnGrad1.Size = new System.Drawing.Size(63, 30);
			this.btnGrad1.TabIndex = 0;
			this.btnGrad1.Text = "色選択1";
			this.btnGrad1.UseVisualStyleBackColor = true;
			this.btnGrad1.Click += new System.EventHandler(this.btnGrad1_Click);
			// 
			// pnlImage
			// 
			this.pnlImage.Controls.Add(this.chkAdjust);
			this.pnlImage.Controls.Add(this.picImage);
			this.pnlImage.Controls.Add(this.lblImage);
			this.pnlImage.Controls.Add(this.btnImage);
			this.pnlImage.Location = new System.Drawing.Point(12, 18);
			this.pnlImage.Name = "pnlImage";
			this.pnlImage.Size = new System.Drawing.Size(141, 147);
			this.pnlImage.TabIndex = 0;
			// 
			// chkAdjust
			// 
			this.chkAdjust.Location = new System.Drawing.Point(72, 11);
			this.chkAdjust.Name = "chkAdjust";
			this.chkAdjust.Size = new System.Drawing.Size(66, 32);
			this.chkAdjust.TabIndex = 3;
			this.chkAdjust.Text = "サイズを合わせる";
			this.chkAdjust.UseVisualStyleBackColor = true;
			// 
			// picImage
			// 
			this.picImage.BackColor = System.Drawing.Color.White;
			this.picImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picImage.Location = new System.Drawing.Point(5, 62);
			this.picImage.Name = "picImage";
			this.picImage.Size = new System.Drawing.Size(128, 81);
			this.picImage.TabIndex = 2;
			this.picImage.TabStop = false;
			// 
			// lblImage
			// 
			this.lblImage.AutoSize = true;
			this.lblImage.Location = new System.Drawing.Point(3, 47);
			this.lblImage.Name = "lblImage";
			this.lblImage.Size = new System.Drawing.Size(0, 12);
			this.lblImage.TabIndex = 1;
			// 
			// btnImage
			// 
			this.btnImage.Location = new System.Drawing.Point(5, 11);
			this.btnImage.Name = "btnImage";
			this.btnImage.Size = new System.Drawing.Size(63, 30);
			this.btnImage.TabIndex = 0;
			this.btnImage.Text = "画像選択";
			this.btnImage.UseVisualStyleBackColor = true;
			this.btnImage.Click += new System.EventHandler(this.btnImage_Click);
			// 
			// cmbColor
			// 
			this.cmbColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbColor.FormattingEnabled = true;
			this.cmbColor.Items.AddRange(new object[] {
			"単色",
			"グラデーション",
			"画像"});
			this.cmbColor.Location = new System.Drawing.Point(11, 26);
			this.cmbColor.Name = "cmbColor";
			this.cmbColor.Size = new System.Drawing.Size(135, 20);
			this.cmbColor.TabIndex = 1;
			this.cmbColor.SelectedIndexChanged += new System.EventHandler(this.cmbColor_SelectedIndexChanged);
			// 
			// pnlColor
			// 
			this.pnlColor.Controls.Add(this.picColor);
			this.pnlColor.Controls.Add(this.lblColor);
			this.pnlColor.Controls.Add(this.btnColor);
			this.pnlColor.Location = new System.Drawing.Point(6, 52);
			this.pnlColor.Name = "pnlColor";
			this.pnlColor.Size = new System.Drawing.Size(141, 147);
			this.pnlColor.TabIndex = 0;
			// 
			// picColor
			// 
			this.picColor.BackColor = System.Drawing.Color.White;
			this.picColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picColor.Location = new System.Drawing.Point(26, 77);
			this.picColor.Name = "picColor";
			this.picColor.Size = new System.Drawing.Size(72, 24);
			this.picColor.TabIndex = 2;
			this.picColor.TabStop = false;
			// 
			// lblColor
			// 
			this.lblColor.AutoSize = true;
			this.lblColor.Location = new System.Drawing.Point(15, 59);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(53, 12);
			this.lblColor.TabIndex = 1;
			this.lblColor.Text = "#FFFFFF";
			// 
			// btnColor
			// 
			this.btnColor.Location = new System.Drawing.Point(5, 11);
			this.btnColor.Name = "btnColor";
			this.btnColor.Size = new System.Drawing.Size(93, 30);
			this.btnColor.TabIndex = 0;
			this.btnColor.Text = "色選択";
			this.btnColor.UseVisualStyleBackColor = true;
			this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
			// 
			// colorDialog1
			// 
			this.colorDialog1.AnyColor = true;
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.Filter = "pngファイル|*.png";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.DefaultExt = "bmp";
			this.openFileDialog1.FileName = "openFileDialog1";
			this.openFileDialog1.Filter = "BMPまたはPNGファイル|*.bmp;*.png";
			// 
			// grpOutline
			// 
			this.grpOutline.Controls.Add(this.numOutline);
			this.grpOutline.Controls.Add(this.label6);
			this.grpOutline.Controls.Add(this.btnOutline);
			this.grpOutline.Controls.Add(this.picOutline);
			this.grpOutline.Controls.Add(this.lblOutline);
			this.grpOutline.Location = new System.Drawing.Point(357, 144);
			this.grpOutline.Name = "grpOutline";
			this.grpOutline.Size = new System.Drawing.Size(113, 204);
			this.grpOutline.TabIndex = 8;
			this.grpOutline.TabStop = false;
			this.grpOutline.Text = "縁取り";
			// 
			// numOutline
			// 
			this.numOutline.Location = new System.Drawing.Point(8, 40);
			this.numOutline.Maximum = new decimal(new Int32[] {
			16,
			0,
			0,
			0});
			this.numOutline.Name = "numOutline";
			this.numOutline.Size = new System.Drawing.Size(65, 19);
			this.numOutline.TabIndex = 1;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(6, 26);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 12);
			this.label6.TabIndex = 1;
			this.label6.Text = "太さ(0は縁取りなし)";
			// 
			// btnOutline
			// 
			this.btnOutline.Location = new System.Drawing.Point(10, 72);
			this.btnOutline.Name = "btnOutline";
			this.btnOutline.Size = new System.Drawing.Size(63, 30);
			this.btnOutline.TabIndex = 0;
			this.btnOutline.Text = "色選択";
			this.btnOutline.UseVisualStyleBackColor = true;
			this.btnOutline.Click += new System.EventHandler(this.btnOutline_Click);
			// 
			// picOutline
			// 
			this.picOutline.BackColor = System.Drawing.Color.White;
			this.picOutline.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picOutline.Location = new System.Drawing.Point(10, 135);
			this.picOutline.Name = "picOutline";
			this.picOutline.Size = new System.Drawing.Size(63, 24);
			this.picOutline.TabIndex = 2;
			this.picOutline.TabStop = false;
			// 
			// lblOutline
			// 
			this.lblOutline.AutoSize = true;
			this.lblOutline.Location = new System.Drawing.Point(8, 120);
			this.lblOutline.Name = "lblOutline";
			this.lblOutline.Size = new System.Drawing.Size(53, 12);
			this.lblOutline.TabIndex = 1;
			this.lblOutline.Text = "#FFFFFF";
			// 
			// butSave
			// 
			this.butSave.Location = new System.Drawing.Point(367, 85);
			this.butSave.Name = "butSave";
			this.butSave.Size = new System.Drawing.Size(75, 28);
			this.butSave.TabIndex = 4;
			this.butSave.Text = "ファイル保存";
			this.butSave.UseVisualStyleBackColor = true;
			this.butSave.Click += new System.EventHandler(this.butSave_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(477, 361);
			this.Controls.Add(this.grpOutline);
			this.Controls.Add(this.grpSize);
			this.Controls.Add(this.butSave);
			this.Controls.Add(this.btnPreview);
			this.Controls.Add(this.btnTemp);
			this.Controls.Add(this.txtLetters);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.grpFill);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "フォントから画像生成ツール FontBMP v2.1";
			this.Load += new System.EventHandler(this.MainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.numFontSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numMargin)).EndInit();
			this.grpSize.ResumeLayout(false);
			this.grpSize.PerformLayout();
			this.grpFill.ResumeLayout(false);
			this.pnlGrad.ResumeLayout(false);
			this.pnlGrad.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picGrad2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picGrad1)).EndInit();
			this.pnlImage.ResumeLayout(false);
			this.pnlImage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
			this.pnlColor.ResumeLayout(false);
			this.pnlColor.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picColor)).EndInit();
			this.grpOutline.ResumeLayout(false);
			this.grpOutline.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numOutline)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picOutline)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#region API
		/// <summary>
		/// When the buffer is null with size 0, this returns the byte count the bitmap needs; on
		/// failure it returns GDI_ERROR.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Unicode )]
		public static extern uint GetGlyphOutline(IntPtr hdc, uint uChar, uint uFormat,
			out GLYPHMETRICS lpgm, uint cbBuffer,
			IntPtr lpvBuffer, ref MAT2 lpmat2);
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hgdiobj);
		[DllImport("gdi32.dll", CharSet=CharSet.Unicode)]
		public static extern bool GetTextMetrics(IntPtr hdc, ref TEXTMETRIC lptm);

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct GLYPHMETRICS
		{
			public uint gmBlackBoxX;
			public uint gmBlackBoxY;
			public POINT gmptGlyphOrigin;
			public short gmCellIncX;
			public short gmCellIncY;
		}

		/// <summary>
		/// 16.16 fixed-point number; value 1 with fract 0 means 1.0.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct FIXED
		{
			public ushort fract;
			public short value;
		}

		/// <summary>
		/// With eM11 and eM22 at 1 and the rest at 0, this is the identity transform, so glyphs are
		/// neither scaled nor rotated.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MAT2
		{
			public FIXED eM11;
			public FIXED eM12;
			public FIXED eM21;
			public FIXED eM22;
		}

		// TEXTMETRICW, as the imports use CharSet.Unicode.
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct TEXTMETRIC
		{
			public int tmHeight;
			public int tmAscent;
			public int tmDescent;
			public int tmInternalLeading;
			public int tmExternalLeading;
			public int tmAveCharWidth;
			public int tmMaxCharWidth;
			public int tmWeight;
			public int tmOverhang;
			public int tmDigitizedAspectX;
			public int tmDigitizedAspectY;
			public char tmFirstChar;
			public char tmLastChar;
			public char tmDefaultChar;
			public char tmBreakChar;
			public byte tmItalic;
			public byte tmUnderlined;
			public byte tmStruckOut;
			public byte tmPitchAndFamily;
			public byte tmCharSet;
		}
		#endregion

		#region フォントの取得・画像の生成
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Only families that support the Regular style are listed, because the Font
			// constructor used later asks for the regular style.
			foreach (System.Drawing.FontFamily ff in System.Drawing.FontFamily.Families) 
			{
				if (ff.IsStyleAvailable(System.Drawing.FontStyle.Regular))
				{
					this.cmbFont.Items.Add(ff.Name);
				}
			}
			// IndexOf gives -1 when that font is not installed, which leaves no font selected.
			this.cmbFont.SelectedIndex = this.cmbFont.Items.IndexOf("ＭＳ Ｐゴシック");
			// Setting the index raises SelectedIndexChanged, which places the panels and shows the
			// solid-colour one.
			this.cmbColor.SelectedIndex = 0;
		}

		/// <summary>
		/// Fills target (cw*ch BGRA) with character c. The font must already be selected into hdc,
		/// and the fields must be set by CreateFontGraphics.
		/// </summary>
		private void GetLetterBitmap(IntPtr hdc, char c, byte[] target, int cw, int ch, ref TEXTMETRIC tm)
		{
			GLYPHMETRICS gm = new GLYPHMETRICS();
			MAT2 mat = new MAT2();
			mat.eM11.value = 1;
			mat.eM12.value = 0;
			mat.eM21.value = 0;
			mat.eM22.value = 1;

			// サイズを取得
			int dwSize = (int)GetGlyphOutline(hdc, c, 6, //GGO_GRAY8_BITMAP
				out gm, 0, IntPtr.Zero, ref mat);
			// GDI_ERROR (0xFFFFFFFF) reads as -1 here
			if (dwSize < 0) return;
			// サイズ分のメモリを確保
			IntPtr ptr = Marshal.AllocHGlobal(dwSize);
			// ビットマップを取得
			if ((int)GetGlyphOutline(hdc, c, 6, //GGO_GRAY8_BITMAP
				out gm, (uint)dwSize,
				ptr, ref mat) < 0)
			{
				// On failure the buffer is freed and target is left unchanged.
				Marshal.FreeHGlobal(ptr); 
				return;
			}
			// 取得データを配列に格納
			byte[] buffer = new byte[dwSize];
			// Coverage per cell pixel, 0 to 255.
			int[] gbuf = new int[cw*ch];
			Marshal.Copy(ptr, buffer, 0, dwSize);
			// メモリを解放
			Marshal.FreeHGlobal(ptr);

			// ビットマップイメージ生成
			int left = (cw-gm.gmCellIncX) /2 +gm.gmptGlyphOrigin.x;
			// left centres the advance width and then shifts by the glyph's origin; top centres
			// the ascent and drops by ascent minus origin y so all glyphs share a baseline.
			// Example: ch 16, ascent 12, origin y 10 gives 2 + 2 = 4.
			int top = (ch-tm.tmAscent) /2 +(tm.tmAscent-gm.gmptGlyphOrigin.y);
			for (int y = 0; y < ch; y++)
			{
				for (int x = 0; x < cw; x++)
				{
					int i = (y*cw+x)*4;
					target[i+3] = 255;
					// Pixels outside the glyph's black box, and every pixel when the bitmap is
					// empty (as for a space), get zero coverage.
					if((x < left) ||
						(x >= left+gm.gmBlackBoxX) || 
						(y < top) ||
						(y >= top+gm.gmBlackBoxY) ||
						dwSize == 0)
					{
						gbuf[y*cw+x] = 0;
					}
					else
					{
						// Source rows are padded to 4 bytes (width 10 gives a stride of 12). Gray
						// levels run 0–64, so ×4 gives up to 256, which is clamped to 255.
						gbuf[y*cw+x] = buffer[(y-top)*((gm.gmBlackBoxX+3)/4)*4 + (x-left)]*4;
						if(gbuf[y*cw+x] > 255) gbuf[y*cw+x] = 255;
					}
				}
			}
			// カラー画像に変換

			int R=FC1.R, G=FC1.G, B=FC1.B;
			for (int y = 0; y < ch; y++)
			{
				for (int x = 0; x < cw; x++)
				{
					int c1 = gbuf[y*cw+x];
					if(FillStyle == 1)
					{
						float f = 0;
						if(this.chkMargin.Checked)
						{
							int m = (int)this.numMargin.Value;
							// With margins excluded, the gradient runs from row m to row ch-m-1.
							// Example: ch 16 and m 4 give a divisor of 7; y 4 gives 0 and y 11
							// gives 1, and margin rows are clamped below.
							if(this.GradDirection == 0 && ch > m*2+1) f = (float)(y-m) / (ch-m*2-1);
							if(this.GradDirection == 1 && cw > m*2+1) f = (float)(x-m) / (cw-m*2-1);
						}
						else
						{
							if(this.GradDirection == 0 && ch > 1) f = (float)(y) / (ch-1);
							if(this.GradDirection == 1 && cw > 1) f = (float)(x) / (cw-1);
						}
						if(f < 0) f = 0;
						if(f > 1) f = 1;
						// Linear blend between FC1 and FC2; the byte cast truncates.
						R = (byte)(FC1.R*(1-f) + FC2.R*f);
						G = (byte)(FC1.G*(1-f) + FC2.G*f);
						B = (byte)(FC1.B*(1-f) + FC2.B*f);
					}
					else if(FillStyle == 2)
					{
						// ColBuf is indexed by cell coordinates in B,G,R,A memory order.
						B = this.ColBuf[(y*cw+x)*4+0];
						G = this.ColBuf[(y*cw+x)*4+1];
						R = this.ColBuf[(y*cw+x)*4+2];
					}
					// Fully covered pixels take the fill colour and are opaque.
					if(c1 == 255)
					{
						target[(y*cw+x)*4] = (byte)B;
						target[(y*cw+x)*4+1] = (byte)G;
						target[(y*cw+x)*4+2] = (byte)R;
						target[(y*cw+x)*4+3] = 255;
					}
					else if(c1 > 0)
					{
						// 縁取りがない場合はそのまま描く
						if(OutlineSize == 0)
						{
							// Without an outline, coverage becomes alpha, which gives an
							// antialiased edge.
							target[(y*cw+x)*4] = (byte)B;
							target[(y*cw+x)*4+1] = (byte)G;
							target[(y*cw+x)*4+2] = (byte)R;
							target[(y*cw+x)*4+3] = (byte)(c1);
						}
						else	// 縁取りあったら合成処理
						{
							// With an outline, the fill is blended over the outline colour and
							// stays opaque. Example: c1 128, B 255 and OC.B 0 give 128.
							target[(y*cw+x)*4] = (byte)((B*c1 + OC.B*(255-c1))/255);
							target[(y*cw+x)*4+1] = (byte)((G*c1 + OC.G*(255-c1))/255);
							target[(y*cw+x)*4+2] = (byte)((R*c1 + OC.R*(255-c1))/255);
							target[(y*cw+x)*4+3] = 255;
						}
					}
					// 0ならベタ塗りからの半透明エッジが作成できるか調べてから描画
					else
					{
						// Uncovered pixel: scan a disc of radius OutlineSize for coverage, keeping
						// the largest value in k. With radius 0 the disc is only this pixel, so it
						// stays transparent.
						int k = 0;
						for(int yy = y-OutlineSize; yy <= y+OutlineSize; yy++)
						{
							// Once k reaches 255 nothing can raise it, so the scan stops.
							if(k >= 255) break;
							if(yy >= ch) break;
							if(yy >= 0)
							{
								// Half-width of this disc row, truncated. Example: radius 2 and dy
								// 1 give sqrt(3), so 1.
								int len = (int)Math.Sqrt(OutlineSize*OutlineSize-(yy-y)*(yy-y));
								for(int xx = x-len; xx <= x+len; xx++)
								{
									if(k >= 255) break;
									if(xx >= cw) break;
									if(xx >= 0 && gbuf[yy*cw+xx] > 0)
									{
										// Hits on a row's end points pass on their own coverage,
										// which softens the rim; any hit inside the disc makes the
										// pixel fully opaque.
										if(xx == x-len || xx == x+len)
										{
											if(gbuf[yy*cw+xx] > k) k = gbuf[yy*cw+xx];
										}
										else
										{
											k = 255;
										}
									}
								}
							}
						}
						// Nothing nearby, so the pixel is fully transparent.
						if(k == 0)
						{
							target[(y*cw+x)*4] = 0;
							target[(y*cw+x)*4+1] = 0;
							target[(y*cw+x)*4+2] = 0;
							target[(y*cw+x)*4+3] = 0;
						}
						else
						{
							// Outline colour with alpha k.
							target[(y*cw+x)*4] = OC.B;
							target[(y*cw+x)*4+1] = OC.G;
							target[(y*cw+x)*4+2] = OC.R;
							target[(y*cw+x)*4+3] = (byte)(k);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the sheet for the text, shows it in the preview and, when Filename is not empty,
		/// saves it.
		/// </summary>
		private void CreateFontGraphics(string letters, string Filename)
		{
			int th = (int)this.numHeight.Value;
			int tw = (int)this.numWidth.Value;
			int cw = 0;
			int ch = 0;
			TEXTMETRIC tm = new TEXTMETRIC();
			// Empty lines are dropped. ch is the number of rows and cw the length of the longest
			// row.
			string[] split = letters.Split(new string[]{"\r\n", "\n"}, 
				StringSplitOptions.RemoveEmptyEntries);
			ch = split.Length;
			foreach(string line in split)
			{
				if(line.Length > cw) cw = line.Length;
			}
			// Nothing to draw, so the preview is left as it is.
			if(cw == 0 || ch == 0) return;

			this.FillStyle = this.cmbColor.SelectedIndex;
			this.OutlineSize = (int)this.numOutline.Value;
			this.FC1 = this.picColor.BackColor;
			this.OC = this.picOutline.BackColor;
			if(this.FillStyle == 1)
			{
				this.FC1 = this.picGrad1.BackColor;
				this.FC2 = this.picGrad2.BackColor;
				this.GradDirection = (this.radVertical.Checked ? 0 : 1);
			}
			else if(this.FillStyle == 2)
			{
				// An empty or missing image path falls back to the solid colour already read into
				// FC1.
				if(this.lblImage.Text == "" || !System.IO.File.Exists(lblImage.Text))
				{
					this.FillStyle = 0;
				}
				else
				{
					// Cell-sized canvas filled with black. The image is stretched to tw×th when
					// chkAdjust is checked; otherwise it is drawn at its own size from the top
					// left and cropped.
					Bitmap bmp = new Bitmap(tw, th, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					Graphics imgGrp = Graphics.FromImage(bmp);
					imgGrp.FillRectangle(Brushes.Black, imgGrp.VisibleClipBounds);
					Image img = Image.FromFile(this.lblImage.Text);
					if(this.chkAdjust.Checked)
					{
						imgGrp.DrawImage(img, new Rectangle(0, 0, tw, th), 0, 0, img.Width, img.Height,
							System.Drawing.GraphicsUnit.Pixel);
					}
					else
					{
						imgGrp.DrawImage(img, 0, 0);
					}
					img.Dispose();
					imgGrp.Dispose();

					this.ColBuf = new byte[tw*th*4];
					System.Drawing.Imaging.BitmapData srcd = 
						bmp.LockBits(new Rectangle(new System.Drawing.Point(0,0), bmp.Size), 
						System.Drawing.Imaging.ImageLockMode.ReadOnly, 
						System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					// A 32bpp row is exactly tw*4 bytes, so the whole buffer can be copied in one
					// call.
					System.Runtime.InteropServices.Marshal.Copy(srcd.Scan0, this.ColBuf, 0, this.ColBuf.Length);
					bmp.UnlockBits(srcd);
					bmp.Dispose();
				}
			}

			// Sheet of (tw*cw) × (th*ch) pixels, 4 bytes each.
			byte[] target = new byte[cw*ch*tw*th*4];
			byte[] targetBit = new byte[th*tw*4];
			Bitmap src = new Bitmap(tw*cw, th*ch, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics grp = Graphics.FromImage(src);
			grp.FillRectangle(Brushes.Black, grp.VisibleClipBounds);
			// The HDC is only used to get glyphs and metrics; it is released before the Graphics
			// is disposed.
			IntPtr hdc = grp.GetHdc();
			Font font = new Font(this.cmbFont.Text, (float)this.numFontSize.Value);
			// ToHfont makes a new GDI font handle; it is deleted after the loop.
			IntPtr oldFont = SelectObject(hdc, font.ToHfont());
			// テキストメトリックを取得
			GetTextMetrics(hdc, ref tm);
			for(int y = 0; y < ch; y++)
			{
				for(int x = 0; x < cw; x++)
				{
					// Shorter rows are padded with spaces.
					char w = (x < split[y].Length ? split[y][x] : ' ');
					GetLetterBitmap(hdc, w, targetBit, tw, th, ref tm);
					for(int yy = 0; yy < th; yy++)
					{
						for(int xx = 0; xx < tw; xx++)
						{
							// Offset into the sheet, whose rows are tw*cw pixels wide. Example: tw
							// 16 and cw 3, cell (1,0), pixel (0,1) give ((1*48)+16)*4 = 256.
							int t = ((y*th+yy)*tw*cw + (x*tw+xx))*4;
							target[t] = targetBit[(yy*tw+xx)*4];
							target[t+1] = targetBit[(yy*tw+xx)*4+1];
							target[t+2] = targetBit[(yy*tw+xx)*4+2];
							target[t+3] = targetBit[(yy*tw+xx)*4+3];
						}
					}
				}
			}
			// SelectObject gives back the handle made by ToHfont, which is then deleted.
			DeleteObject(SelectObject(hdc, oldFont));
			grp.ReleaseHdc();
			grp.Dispose();
			font.Dispose();

			// ビットマップに流し込む
			System.Drawing.Imaging.BitmapData bmpd = 
				src.LockBits(new Rectangle(new System.Drawing.Point(0,0), src.Size), 
				System.Drawing.Imaging.ImageLockMode.ReadWrite,
				System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Runtime.InteropServices.Marshal.Copy(target, 0, bmpd.Scan0, target.Length);
			src.UnlockBits(bmpd);

			// プレビューに転送
			PW.picPreview.Size = src.Size;
			// The old preview image is disposed after it is replaced, even when it was null. src
			// now belongs to the preview and is not disposed here.
			using(PW.picPreview.Image) PW.picPreview.Image = src;
			if(!PW.Visible) PW.Show(this);

			// ファイル保存あればファイルに保存
			if(Filename != "")
			{
				// PNG keeps the alpha channel that the outline and edges rely on.
				src.Save(Filename, System.Drawing.Imaging.ImageFormat.Png);
			}
		}
		#endregion

		#region UIコンポーネント
		/// <summary>
		/// Returns the largest advance width of any character in the text (line breaks included)
		/// and the font's tmHeight. Empty text gives a width of 0.
		/// </summary>
		private System.Drawing.Size GetLetterRect()
		{
			TEXTMETRIC tm = new TEXTMETRIC();
			string letters = this.txtLetters.Text;
			int maxWidth = 0;

			// This bitmap exists only to supply a device context.
			Bitmap dummy = new Bitmap(1, 1);
			Graphics grp = Graphics.FromImage(dummy);
			IntPtr hdc = grp.GetHdc();
			Font font = new Font(this.cmbFont.Text, (float)this.numFontSize.Value);
			IntPtr oldFont = SelectObject(hdc, font.ToHfont());
			GetTextMetrics(hdc, ref tm);
			GLYPHMETRICS gm = new GLYPHMETRICS();
			MAT2 mat = new MAT2();
			mat.eM11.value = 1;
			mat.eM12.value = 0;
			mat.eM21.value = 0;
			mat.eM22.value = 1;

			// Format 0 asks only for metrics, so no buffer is needed.
			foreach(char c in letters.ToCharArray())
			{
				// サイズを取得
				GetGlyphOutline(hdc, c, 0, //GGO_METRICS
					out gm, 0, IntPtr.Zero, ref mat);
				if(maxWidth < gm.gmCellIncX) maxWidth = gm.gmCellIncX;
			}
			DeleteObject(SelectObject(hdc, oldFont));
			grp.ReleaseHdc();
			grp.Dispose();
			dummy.Dispose();
			font.Dispose();
			return new System.Drawing.Size(maxWidth, tm.tmHeight);
		}
		#endregion

		#region ボタンイベント
		private void btnTemp_Click(object sender, System.EventArgs e)
		{
			string s = "";
			// Printable ASCII 32–126, with a break after each code whose low four bits are all
			// set. That gives five rows of 16 and a last row of 15.
			for(int i = 32; i < 127; i++)
			{
				s += (char)i;
				if(i % 16 == 15) s+= "\r\n";
			}
			this.txtLetters.Text = s;
		}

		private void btnPreview_Click(object sender, System.EventArgs e)
		{
			// An empty name means preview only.
			this.CreateFontGraphics(this.txtLetters.Text, "");
		}

		private void butSave_Click(object sender, System.EventArgs e)
		{
			if(this.saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				this.CreateFontGraphics(this.txtLetters.Text, this.saveFileDialog1.FileName);
			}
		}

		// 自動計算
		private void btnCalc_Click(object sender, System.EventArgs e)
		{
			System.Drawing.Size sz = this.GetLetterRect();
			// Margin is added on both sides (width 14 plus margin 4 gives 22), then clamped,
			// because NumericUpDown rejects values out of range.
			decimal w = sz.Width + 2*this.numMargin.Value;
			decimal h = sz.Height + 2*this.numMargin.Value;
			if(w < this.numWidth.Minimum) w = this.numWidth.Minimum;
			if(h < this.numHeight.Minimum) h = this.numHeight.Minimum;
			this.numWidth.Value = (w > this.numWidth.Maximum ? this.numWidth.Maximum : w);
			this.numHeight.Value = (h > this.numHeight.Maximum ? this.numHeight.Maximum : h);
		}

		private void cmbColor_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// All three panels share pnlColor's spot, and only the one for the chosen style is
			// visible.
			this.pnlGrad.Location = this.pnlColor.Location;
			this.pnlImage.Location = this.pnlColor.Location;
			this.pnlColor.Visible = (this.cmbColor.SelectedIndex == 0);
			this.pnlGrad.Visible = (this.cmbColor.SelectedIndex == 1);
			this.pnlImage.Visible = (this.cmbColor.SelectedIndex == 2);
		}

		/// <summary>
		/// The dialog opens on the current colour. OK stores the colour on pic and shows it in lbl
		/// as #RRGGBB; Cancel changes nothing.
		/// </summary>
		private void SelectColor(Label lbl ,PictureBox pic)
		{
			this.colorDialog1.Color = pic.BackColor;
			if(this.colorDialog1.ShowDialog() == DialogResult.OK) 
			{
				Color c = this.colorDialog1.Color;
				pic.BackColor = this.colorDialog1.Color;
				lbl.Text = string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
			}
		}

		private void btnColor_Click(object sender, System.EventArgs e)
		{
			SelectColor(this.lblColor, this.picColor);
		}

		private void btnGrad1_Click(object sender, System.EventArgs e)
		{
			SelectColor(this.lblGrad1, this.picGrad1);
		}

		private void btnGrad2_Click(object sender, System.EventArgs e)
		{
			SelectColor(this.lblGrad2, this.picGrad2);
		}

		private void btnOutline_Click(object sender, System.EventArgs e)
		{
			SelectColor(this.lblOutline, this.picOutline);
		}

		private void btnImage_Click(object sender, System.EventArgs e)
		{
			if(this.openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				string f = this.openFileDialog1.FileName;
				// CreateFontGraphics reads the image path from this label.
				this.lblImage.Text = f;
				// The thumbnail is a copy, so disposing img releases the file. The old thumbnail
				// is disposed once it is replaced.
				using(this.picImage.Image)
				using(Image img = Image.FromFile(f)) this.picImage.Image = new Bitmap(img);
			}
		}
		#endregion
	}
}
