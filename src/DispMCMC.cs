/*
 * Shows analysis results in a window: buttons draw plots into pictureBox1, Copy puts the text box
 * contents on the clipboard, and Save writes the current picture as a BMP file. Draw_ROC makes a
 * new bitmap sized to the picture box and sets the shared frame fields x0, y0, gw and gh. Only
 * after that does it use xpos and ypos to turn unit-square coordinates into pixels. Observed
 * points come from the count arrays in Module1, and the fitted curve comes from Module1.dPrime,
 * sdSignal and criteria.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SDTRating
{
	/// <summary>
	/// Summary description for DispMCMC.
	/// </summary>
	public partial class DispMCMC : Form
	{
		private System.Windows.Forms.Button buttonD;
		private System.Windows.Forms.Button buttonSD;
		private System.Windows.Forms.Button buttonKi;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Button buttonCopy;
		private System.Windows.Forms.Button buttonROC;
		private System.ComponentModel.Container components = null;
		private int NSimu;
		/// <summary>
		/// x0 and y0 are the pixel position of the plot's lower-left corner, and gw and gh are the
		/// pixel size of the unit square; Draw_ROC sets them before any xpos or ypos call.
		/// </summary>
		private int x0;
		private int y0;
		private int gw;
		private int gh;
		public DispMCMC()
		{
			InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonD = new System.Windows.Forms.Button();
			this.buttonSD = new System.Windows.Forms.Button();
			this.buttonKi = new System.Windows.Forms.Button();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.buttonCopy = new System.Windows.Forms.Button();
			this.buttonROC = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonD
			// 
			this.buttonD.Location = new System.Drawing.Point(0, -1);
			this.buttonD.Name = "buttonD";
			this.buttonD.Size = new System.Drawing.Size(75, 23);
			this.buttonD.TabIndex = 0;
			this.buttonD.Text = "d\'";
			this.buttonD.UseVisualStyleBackColor = true;
			this.buttonD.Click += new System.EventHandler(this.buttonD_Click);
			// 
			// buttonSD
			// 
			this.buttonSD.Location = new System.Drawing.Point(102, -1);
			this.buttonSD.Name = "buttonSD";
			this.buttonSD.Size = new System.Drawing.Size(75, 23);
			this.buttonSD.TabIndex = 1;
			this.buttonSD.Text = "sd(Signal)";
			this.buttonSD.UseVisualStyleBackColor = true;
			this.buttonSD.Click += new System.EventHandler(this.buttonSD_Click);
			// 
			// buttonKi
			// 
			this.buttonKi.Location = new System.Drawing.Point(0, 44);
			this.buttonKi.Name = "buttonKi";
			this.buttonKi.Size = new System.Drawing.Size(75, 23);
			this.buttonKi.TabIndex = 2;
			this.buttonKi.Text = "ki";
			this.buttonKi.UseVisualStyleBackColor = true;
			this.buttonKi.Click += new System.EventHandler(this.buttonKi_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new System.Drawing.Point(102, 44);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(75, 23);
			this.buttonSave.TabIndex = 3;
			this.buttonSave.Text = "Save";
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(102, 88);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 4;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(210, 107);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(100, 50);
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			// 
			// richTextBox1
			// 
			this.richTextBox1.Location = new System.Drawing.Point(0, 132);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(177, 180);
			this.richTextBox1.TabIndex = 6;
			this.richTextBox1.Text = "";
			// 
			// buttonCopy
			// 
			this.buttonCopy.Location = new System.Drawing.Point(51, 318);
			this.buttonCopy.Name = "buttonCopy";
			this.buttonCopy.Size = new System.Drawing.Size(75, 23);
			this.buttonCopy.TabIndex = 7;
			this.buttonCopy.Text = "Copy";
			this.buttonCopy.UseVisualStyleBackColor = true;
			this.buttonCopy.Click += new System.EventHandler(this.buttonCopy_Click);
			// 
			// buttonROC
			// 
			this.buttonROC.Location = new System.Drawing.Point(0, 88);
			this.buttonROC.Name = "buttonROC";
			this.buttonROC.Size = new System.Drawing.Size(75, 23);
			this.buttonROC.TabIndex = 8;
			this.buttonROC.Text = "ROC";
			this.buttonROC.UseVisualStyleBackColor = true;
			this.buttonROC.Click += new System.EventHandler(this.buttonROC_Click);
			// 
			// DispMCMC
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 12);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(374, 342);
			this.Controls.Add(this.buttonROC);
			this.Controls.Add(this.buttonCopy);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonKi);
			this.Controls.Add(this.buttonSD);
			this.Controls.Add(this.buttonD);
			this.Name = "DispMCMC";
			this.Text = "Bayesian Data Analysis in SDT; Visual C++ version, by Y. Weltalio, 2009.10";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
			// Exits the whole application, including the window that opened this one, not just
			// this form.
			Application.Exit();
		}

		private void buttonCopy_Click(object sender, System.EventArgs e)
		{
			// Selecting everything first makes Copy take the full text rather than only the user's
			// selection.
			richTextBox1.SelectAll();
			richTextBox1.Copy();
			MessageBox.Show("Copied to the clipboard.");
		}

		private void buttonD_Click(object sender, System.EventArgs e)
		{
			Draw_d_distri();
		}

		/// <summary>
		/// Maps 0..1 onto x0..x0+gw and truncates; with x0 = 29 and gw = 42, x = 0.5 gives 50.
		/// </summary>
		int xpos(double x)
		{
			return (int)(x0 + x * gw);
		}
		/// <summary>
		/// Screen y grows downward, so the value is subtracted; with y0 = 45 and gh = 42, y = 1
		/// gives 3.
		/// </summary>
		int ypos(double y)
		{
			return (int)(y0 - y * gh);
		}
		/// <summary>
		/// Unsafe because it indexes the pointer arrays held in Module1.
		/// </summary>
		private unsafe void Draw_ROC()
		{
			Graphics g;
			Font fnt;
			Pen pen;
			int rad;
			Brush brs;
			int i;
			double z;
			int x;
			double xp;
			double yp;
			double yp1;
			double xp1;
			double nSignal, nNoise, aFA, aH;
			int width, height;
			Brush bgBrush;
			height = pictureBox1.Height;
			width = pictureBox1.Width;
			// The old bitmap is disposed before it is replaced, so repeated redraws do not keep
			// the earlier images alive.
			if (pictureBox1.Image != null) pictureBox1.Image.Dispose();
			pictureBox1.Image = new Bitmap(width, height);
			g = Graphics.FromImage(pictureBox1.Image);
			bgBrush = new SolidBrush(Color.White);
			g.FillRectangle(bgBrush, 0, 0, width, height);
			pen = new Pen(Color.Black);
			// For a 100 x 50 box this gives y0 = 45 and gh = gw = 42, so the plot is square, and
			// x0 = 29 centres it horizontally.
			y0 = (int)(height * 0.9);
			gh = (int)(height * 0.85);
			gw = gh;
			x0 = (int)(width * 0.5 - gw * 0.5);
			pen.Width = 2;
			g.DrawRectangle(pen, x0, y0 - gh, gw, gh);
			// Diagonal from (0, 0) to (1, 1).
			g.DrawLine(pen, xpos(0.0), ypos(0.0), xpos(1.0), ypos(1.0));
			this.Update();
			// Totals used to turn each category count into a proportion.
			nSignal = 0;
			nNoise = 0;
			aFA = 0;
			aH = 0;
			for (i = 0; i < Module1.NCat; i++)
			{
				nSignal = nSignal + Module1.signalCounts[i];
				nNoise = nNoise + Module1.noiseCounts[i];
			}
			// The marker radius is 1% of the axis length in pixels, and at least one pixel.
			rad = Math.Max(1, xpos(0.01) - xpos(0.0));
			// Setting the image again invalidates the box, so it repaints with the finished drawing.
			pictureBox1.Image = pictureBox1.Image;
			// Cumulating from the last category down gives NCat - 1 points. Adding the final
			// category would always give (1, 1), so it is skipped.
			for (i = 0; i < Module1.NCat - 1; i++)
			{
				// Reads from the last index down. With noise counts {10, 20, 30, 40} read in that
				// order, the total is 100 and aFA steps through 0.4, 0.7 and 0.9.
				aFA = aFA + Module1.noiseCounts[Module1.NCat - i - 1] / nNoise;
				aH = aH + Module1.signalCounts[Module1.NCat - i - 1] / nSignal;
				g.DrawEllipse(pen, xpos(aFA) - rad, ypos(aH) - rad, rad * 2, rad * 2);
				// Squares mark the fitted points at criteria[i], shown beside the
				// observed circles.
				g.DrawRectangle(pen, xpos(1 - Module1.NormalCdf(Module1.criteria[i])) - rad, ypos(1 - Module1.NormalCdf((Module1.criteria[i] - Module1.dPrime) / Module1.sdSignal)) - rad, rad * 2, rad * 2);
			}
			pen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round,
			  System.Drawing.Drawing2D.LineCap.Round,
			  System.Drawing.Drawing2D.DashCap.Round);
			pen.Width = 3;
			// Steps z from 5.00 down to -4.99 in 0.01 steps and joins each z to z + 0.01, giving
			// 1000 short segments of the fitted curve.
			for (x = 500; x > -500; x--)
			{
				z = x / 100.0;
				xp1 = 1 - Module1.NormalCdf(z);
				yp1 = 1 - Module1.NormalCdf((z - Module1.dPrime) / Module1.sdSignal);
				z = (x + 1.0) / 100.0;
				xp = 1 - Module1.NormalCdf(z);
				yp = 1 - Module1.NormalCdf((z - Module1.dPrime) / Module1.sdSignal);
				g.DrawLine(pen, xpos(xp1), ypos(yp1), xpos(xp), ypos(yp));
			}
			// The font size is the pixel height of 0.04 plot units, so the labels scale with the
			// picture box.
			fnt = new Font("Century Gothic", ypos(0) - ypos(0.04));
			brs = new SolidBrush(Color.Black);
			string str;
			str = "P(FA)";
			SizeF sz = g.MeasureString(str, fnt);
			g.DrawString(str, fnt, brs, (float)(xpos(0.5) - sz.Width / 2.0), ypos(-0.02));
			str = "P(H)";
			SizeF sz0 = g.MeasureString(str, fnt);
			g.DrawString(str, fnt, brs, xpos(-0.01) - sz0.Width, ypos(0.52));
			str = "0";
			SizeF szh = g.MeasureString(str, fnt);
			g.DrawString(str, fnt, brs, xpos(-0.01) - szh.Width, ypos(-0.01));
			str = "1";
			SizeF szv = g.MeasureString(str, fnt);
			g.DrawString(str, fnt, brs, (float)(xpos(1) - szv.Width / 2.0), ypos(-0.01));
			g.DrawString(str, fnt, brs, xpos(-0.01) - szv.Width, (float)(ypos(1) - szv.Height / 2.0));

			fnt.Dispose();
			// Smaller font for the parameter values printed inside the plot.
			fnt = new Font("Century Gothic", ypos(0) - ypos(0.03));
			str = "d' = " + Module1.dPrime.ToString("F2");
			g.DrawString(str, fnt, brs, xpos(0.5), ypos(0.3));
			str = "sd(signal) = " + Module1.sdSignal.ToString("F2");
			g.DrawString(str, fnt, brs, xpos(0.5), ypos(0.25));
			fnt.Dispose();
			brs.Dispose();
			bgBrush.Dispose();
			pen.Dispose();
			// Only the drawing surface is released; the finished bitmap stays in pictureBox1 for
			// Save.
			g.Dispose();
		}
		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			string str;
			saveFileDialog1.Title = "Name for Graphic file ?";
			// Preset as a pattern so the dialog opens filtered to BMP names.
			saveFileDialog1.FileName = "*.bmp";
			saveFileDialog1.Filter = "Bitmap files (*.bmp) | *.bmp";
			if (saveFileDialog1.ShowDialog() == DialogResult.Cancel)
			{
				return;
			}
			else
			{
				// Saves whatever bitmap the last plot button drew.
				pictureBox1.Image.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
				str = saveFileDialog1.FileName + " was saved.";
				MessageBox.Show(str);
			}
		}

		private void buttonROC_Click(object sender, System.EventArgs e)
		{
			Draw_ROC();

		}

		private void buttonSD_Click(object sender, System.EventArgs e)
		{
			Draw_sgm_distri();
		}

		private void buttonKi_Click(object sender, System.EventArgs e)
		{
			Draw_ki_distri();
		}
	}
}
