using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SDTRating
{
	public partial class DispMCMC
	{
		// The kept draws of d', of sd(signal) and of each criterion.
		private double[] dd;
		private double[] sg;
		private double[][] ki;

		/// <summary>
		/// Metropolis sampling under flat priors, one parameter at a time with a random-walk step.
		/// The burn-in tunes each step and is discarded; NSimu draws are kept for the graphs.
		/// </summary>
		public unsafe void do_MCMC()
		{
			int i, j, k, nb, np;
			double lp, lq, old;
			double[] th, step;
			int[] acc;
			Random rnd = new Random();
			string str;

			NSimu = 10000;
			nb = 5000;
			np = Module1.NCat + 1;
			// th[0] is d', th[1] the sd of the signal distribution, th[2 + k] the criterion k.
			th = new double[np];
			step = new double[np];
			acc = new int[np];
			th[0] = 1.0;
			th[1] = 1.0;
			for (k = 0; k < Module1.NCat - 1; k++)
			{
				th[2 + k] = -1.0 + 3.0 * k / (Module1.NCat - 2);
			}
			for (j = 0; j < np; j++)
			{
				step[j] = 0.1;
			}
			dd = new double[NSimu];
			sg = new double[NSimu];
			ki = new double[Module1.NCat - 1][];
			for (k = 0; k < Module1.NCat - 1; k++)
			{
				ki[k] = new double[NSimu];
			}
			lp = LogLik(th);
			for (i = 0; i < nb + NSimu; i++)
			{
				for (j = 0; j < np; j++)
				{
					old = th[j];
					th[j] = old + step[j] * (2.0 * rnd.NextDouble() - 1.0);
					lq = Ordered(th) ? LogLik(th) : double.NegativeInfinity;
					if (Math.Log(rnd.NextDouble()) < lq - lp)
					{
						lp = lq;
						acc[j]++;
					}
					else
					{
						th[j] = old;
					}
				}
				// Every 100 burn-in sweeps a step grows when more than 44 of its moves were
				// accepted, and shrinks when fewer were.
				if (i < nb && (i + 1) % 100 == 0)
				{
					for (j = 0; j < np; j++)
					{
						step[j] *= acc[j] > 44 ? 1.2 : 0.8;
						acc[j] = 0;
					}
				}
				if (i >= nb)
				{
					dd[i - nb] = th[0];
					sg[i - nb] = th[1];
					for (k = 0; k < Module1.NCat - 1; k++)
					{
						ki[k][i - nb] = th[2 + k];
					}
				}
			}

			Module1.criteria = (double*)Marshal.AllocHGlobal((Module1.NCat - 1) * sizeof(double));
			str = "Posterior of " + NSimu.ToString() + " draws\nmean, SD, 2.5%, 97.5%\n";
			str += Summary("d'", dd, out Module1.dPrime);
			str += Summary("sd(signal)", sg, out Module1.sdSignal);
			for (k = 0; k < Module1.NCat - 1; k++)
			{
				str += Summary("k" + (k + 1).ToString(), ki[k], out Module1.criteria[k]);
			}
			richTextBox1.Text = str;
			Draw_d_distri();
		}

		/// <summary>
		/// Category k holds the evidence between the criteria k - 1 and k. Noise evidence is
		/// N(0, 1) and signal evidence N(d', sd^2).
		/// </summary>
		private unsafe double LogLik(double[] th)
		{
			int k;
			double lo, hi, s;
			s = 0;
			for (k = 0; k < Module1.NCat; k++)
			{
				lo = k == 0 ? double.NegativeInfinity : th[k + 1];
				hi = k == Module1.NCat - 1 ? double.PositiveInfinity : th[k + 2];
				s += Module1.noiseCounts[k] * Math.Log(Module1.NormalCdf(hi) - Module1.NormalCdf(lo));
				s += Module1.signalCounts[k] * Math.Log(Module1.NormalCdf((hi - th[0]) / th[1]) - Module1.NormalCdf((lo - th[0]) / th[1]));
			}
			return s;
		}

		private bool Ordered(double[] th)
		{
			int k;
			for (k = 2; k < th.Length - 1; k++)
			{
				if (th[k] >= th[k + 1])
				{
					return false;
				}
			}
			return th[1] > 0;
		}

		/// <summary>
		/// The name, then the mean, SD, 2.5% and 97.5% points of the draws.
		/// </summary>
		private string Summary(string name, double[] x, out double mean)
		{
			double[] s = (double[])x.Clone();
			double v = 0;
			Array.Sort(s);
			mean = 0;
			foreach (double a in x)
			{
				mean += a / x.Length;
			}
			foreach (double a in x)
			{
				v += (a - mean) * (a - mean) / (x.Length - 1);
			}
			return name + "\n  " + mean.ToString("F3") + "  " + Math.Sqrt(v).ToString("F3") + "  " + s[(int)(0.025 * s.Length)].ToString("F3") + "  " + s[(int)(0.975 * s.Length)].ToString("F3") + "\n";
		}

		private void Draw_d_distri()
		{
			Draw_histo("d'", new double[][] { dd });
		}

		private void Draw_sgm_distri()
		{
			Draw_histo("sd(signal)", new double[][] { sg });
		}

		private void Draw_ki_distri()
		{
			Draw_histo("ki", ki);
		}

		/// <summary>
		/// A histogram of each set of draws, all on one axis from the lowest draw to the highest,
		/// each scaled to the full height.
		/// </summary>
		private void Draw_histo(string name, double[][] x)
		{
			Graphics g;
			Font fnt;
			Pen pen;
			Brush brs;
			Brush bgBrush;
			int width, height, b, nbin, max;
			int[] cnt;
			double lo, hi;
			string str;
			SizeF sz;
			height = pictureBox1.Height;
			width = pictureBox1.Width;
			if (pictureBox1.Image != null) pictureBox1.Image.Dispose();
			pictureBox1.Image = new Bitmap(width, height);
			g = Graphics.FromImage(pictureBox1.Image);
			bgBrush = new SolidBrush(Color.White);
			g.FillRectangle(bgBrush, 0, 0, width, height);
			pen = new Pen(Color.Black);
			y0 = (int)(height * 0.9);
			gh = (int)(height * 0.75);
			gw = (int)(width * 0.8);
			x0 = (int)(width * 0.1);
			lo = hi = x[0][0];
			foreach (double[] s in x)
			{
				foreach (double v in s)
				{
					lo = Math.Min(lo, v);
					hi = Math.Max(hi, v);
				}
			}
			nbin = 40;
			foreach (double[] s in x)
			{
				cnt = new int[nbin];
				max = 0;
				foreach (double v in s)
				{
					b = Math.Min((int)((v - lo) / (hi - lo) * nbin), nbin - 1);
					cnt[b]++;
					max = Math.Max(max, cnt[b]);
				}
				for (b = 0; b < nbin; b++)
				{
					g.DrawRectangle(pen, xpos((double)b / nbin), ypos((double)cnt[b] / max), xpos((b + 1.0) / nbin) - xpos((double)b / nbin), ypos(0) - ypos((double)cnt[b] / max));
				}
			}
			g.DrawLine(pen, xpos(0), ypos(0), xpos(1), ypos(0));
			fnt = new Font("Century Gothic", ypos(0) - ypos(0.04));
			brs = new SolidBrush(Color.Black);
			sz = g.MeasureString(name, fnt);
			g.DrawString(name, fnt, brs, (float)(xpos(0.5) - sz.Width / 2.0), ypos(1) - sz.Height);
			str = lo.ToString("F2");
			sz = g.MeasureString(str, fnt);
			g.DrawString(str, fnt, brs, (float)(xpos(0) - sz.Width / 2.0), ypos(-0.02));
			str = hi.ToString("F2");
			sz = g.MeasureString(str, fnt);
			g.DrawString(str, fnt, brs, (float)(xpos(1) - sz.Width / 2.0), ypos(-0.02));
			fnt.Dispose();
			brs.Dispose();
			bgBrush.Dispose();
			pen.Dispose();
			g.Dispose();
		}
	}
}
