/*
 * Main window: GO reads a data file into the shared counts in Module1, opens a DispMCMC window and
 * calls its do_MCMC. The file's lines are skipped up to the first one that starts with '/'. The
 * next line gives NCat as its first token, the line after that gives the signal counts, and the
 * last gives the noise counts. SeekStr pulls single tokens out of each line.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SDTRating
{
	public class Form1 : Form
	{

		private Button buttonGO;
		private Button buttonClose;
		private OpenFileDialog openFileDialog1;
		private System.ComponentModel.Container components = null;
		private DispMCMC cf;

		public Form1()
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
			this.buttonGO = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// buttonGO
			// 
			this.buttonGO.Location = new System.Drawing.Point(41, 101);
			this.buttonGO.Name = "buttonGO";
			this.buttonGO.Size = new System.Drawing.Size(75, 23);
			this.buttonGO.TabIndex = 0;
			this.buttonGO.Text = "GO";
			this.buttonGO.UseVisualStyleBackColor = true;
			this.buttonGO.Click += new System.EventHandler(this.buttonGO_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(182, 101);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 1;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 12);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(314, 263);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonGO);
			this.Name = "Form1";
			this.Text = "Bayesian Data Analysis in SDT";
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Returns the pos-th non-empty token, counting from 0, splitting on space, tab, comma and
		/// slash, or "" if there are too few. For "3, 5 / 7", pos 2 gives "7", because the empty
		/// pieces between adjacent delimiters are not counted.
		/// </summary>
		private string SeekStr(string str, int pos)
		{
			char[] delimiterChars = { ' ', '\t', ',', '/' };
			string[] words = null;
			string ret = null;
			int i, i1, i2;

			ret = "";
			words = str.Split(delimiterChars);
			i2 = words.Length;

			i1 = -1;
			i = 0;
			do
			{
				if (words[i].Length > 0)
				{
					i1++;
				}
				i++;
			} while (i1 != pos && i < i2);

			if (i1 == pos)
			{
				ret = words[i - 1];
			}
			return ret;
		}

		private void buttonGO_Click(object sender, System.EventArgs e)
		{
			string buff;
			int i;
			StreamReader sr = null;
			buff = null;
			openFileDialog1.Title = "Input Data File";
			if (openFileDialog1.ShowDialog() == DialogResult.Cancel)
			{
				return;
			}
			sr = new StreamReader(openFileDialog1.FileName);
			// Skips header lines until one begins with '/'.
			while (true)
			{
				buff = sr.ReadLine();
				if (buff.Length > 0 && buff[0] == '/')
				{
					break;
				}
			}

			buff = sr.ReadLine();
			Module1.NCat = int.Parse(SeekStr(buff, 0));
			// Fewer than three categories is rejected before any memory is allocated.
			if (Module1.NCat < 3)
			{
				sr.Close();
				MessageBox.Show("NCat = " + Module1.NCat.ToString() + "... NCat should be larger than 2.");
				return;
			}

			unsafe
			{
				// Unmanaged blocks of NCat doubles, reached through Module1's pointers.
				Module1.signalCounts = (double*)Marshal.AllocHGlobal(Module1.NCat * sizeof(double));

				Module1.noiseCounts = (double*)Marshal.AllocHGlobal(Module1.NCat * sizeof(double));
			}

			buff = sr.ReadLine();
			for (i = 0; i < Module1.NCat; i++)
			{
				unsafe
				{
					// The i-th token is stored at index NCat - 1 - i, so the file order is
					// reversed in the array. Draw_ROC's walk from the last index therefore meets
					// the file's first category first.
					Module1.signalCounts[Module1.NCat - i - 1] = int.Parse(SeekStr(buff, i));
				}
			}

			buff = sr.ReadLine();
			for (i = 0; i < Module1.NCat; i++)
			{
				unsafe
				{
					Module1.noiseCounts[Module1.NCat - i - 1] = int.Parse(SeekStr(buff, i));
				}
			}
			sr.Close();
			cf = new DispMCMC();
			cf.Show();
			cf.do_MCMC();
		}
	}
}
