/*
 * These tests drive the forms through reflection, calling private handlers and reading private
 * fields by name, while Answer fills in and accepts the modal dialogs those handlers open.
 * SampleKnown writes expected counts from known parameters into Module1's shared static state and
 * runs the sampler. The later tests check the posterior means it leaves there and the pictures
 * drawn from its draws. Each sampling test sets NCat and both count arrays again before sampling,
 * because Module1 is shared.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace SDTRating.Tests
{
	public class SDTRatingTests
	{
		/// <summary>
		/// Without NonPublic, GetMethod and GetField would not find the private handlers and
		/// fields; static members are not matched.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, Any).Invoke(o, args);
		}

		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, Any).GetValue(o);
		}

		// Answers the modal dialogs that a handler opens, one a second, as a user would: writes
		// the text (if any) into the dialog's focused box and presses its accept button.
		static void Answer(params string[] texts)
		{
			int i = 0;
			Timer t = new Timer();
			t.Interval = 1000;
			t.Tick += (s, e) =>
			{
				// The newest entry in OpenForms is taken to be the dialog that is waiting for an
				// answer.
				Form top = Application.OpenForms[Application.OpenForms.Count - 1];
				if (texts[i] != null)
				{
					top.ActiveControl.Text = texts[i];
				}
				top.AcceptButton.PerformClick();
				// A null entry presses accept without typing, so Answer(bmp, null) types the path
				// in the first dialog and accepts the second as it stands.
				if (++i == texts.Length)
				{
					t.Stop();
				}
			};
			t.Start();
		}

		[Fact]
		public void GoWithTheExampleShowsTheResultsAndSaveWritesABitmap()
		{
			string bmp = Path.Combine(Path.GetTempPath(), "sdtrating-test.bmp");
			File.Delete(bmp);
			Form1 f = new Form1();
			// The path climbs four directories from the test binaries to example.txt, which must
			// hold five categories for the asserts below.
			Answer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example.txt"));
			Call(f, "buttonGO_Click", null, EventArgs.Empty);
			DispMCMC cf = (DispMCMC)Field(f, "cf");
			Assert.Equal(5, Module1.NCat);
			Assert.Matches("d'.*sd\\(signal\\).*k1.*k2.*k3.*k4", ((RichTextBox)Field(cf, "richTextBox1")).Text.Replace("\n", " "));
			Assert.NotNull(((PictureBox)Field(cf, "pictureBox1")).Image);
			Answer(bmp, null);
			Call(cf, "buttonSave_Click", null, EventArgs.Empty);
			// A bitmap file begins with the two characters BM.
			Assert.Equal("BM", File.ReadAllText(bmp).Substring(0, 2));
		}

		[Fact]
		public void GoRefusesTwoCategories()
		{
			string data = Path.Combine(Path.GetTempPath(), "sdtrating-ncat2.txt");
			// With NCat = 2 the sampler's starting criteria would divide by NCat - 2, which is
			// zero, so GO must stop before cf is created.
			File.WriteAllText(data, "header\n/\n2\n10 20\n20 10\n");
			Form1 f = new Form1();
			Answer(data, null);
			Call(f, "buttonGO_Click", null, EventArgs.Empty);
			Assert.Null(Field(f, "cf"));
		}

		[Fact]
		public void SeekStrCountsOnlyNonEmptyTokens()
		{
			Form1 f = new Form1();
			Assert.Equal("12", Call(f, "SeekStr", "5\t12, 7", 1));
			Assert.Equal("7", Call(f, "SeekStr", " 5 ,, \t12//7 ", 2));
			// The token index counts from zero, and an index past the last token gives an empty
			// string.
			Assert.Equal("", Call(f, "SeekStr", "5 12", 2));
		}

		[Fact]
		public void NormalCdfMatchesTableValues()
		{
			Assert.Equal(0.5, Module1.NormalCdf(0), 1e-7);
			// 1.959963985 is the standard normal 97.5% point.
			Assert.Equal(0.975, Module1.NormalCdf(1.959963985), 1e-7);
			Assert.Equal(0.0013498980, Module1.NormalCdf(-3), 1e-7);
			Assert.Equal(0.9999997133, Module1.NormalCdf(5), 1e-7);
		}

		// Expected counts of 5000 trials of each kind under d' = 1.5, sd = 1.25 and the criteria
		// -0.5, 0.5, 1.5, 2.5; the file's order, from the highest rating down, is reversed.
		static unsafe DispMCMC SampleKnown()
		{
			double[] c = { double.NegativeInfinity, -0.5, 0.5, 1.5, 2.5, double.PositiveInfinity };
			Module1.NCat = 5;
			Module1.signalCounts = (double*)Marshal.AllocHGlobal(Module1.NCat * sizeof(double));
			Module1.noiseCounts = (double*)Marshal.AllocHGlobal(Module1.NCat * sizeof(double));
			for (int k = 0; k < Module1.NCat; k++)
			{
				// For category 0, 5000 * Φ(-0.5) ≈ 5000 * 0.3085, which rounds to 1543 noise
				// trials.
				Module1.noiseCounts[k] = Math.Round(5000 * (Module1.NormalCdf(c[k + 1]) - Module1.NormalCdf(c[k])));
				Module1.signalCounts[k] = Math.Round(5000 * (Module1.NormalCdf((c[k + 1] - 1.5) / 1.25) - Module1.NormalCdf((c[k] - 1.5) / 1.25)));
			}
			DispMCMC cf = new DispMCMC();
			cf.do_MCMC();
			return cf;
		}

		[Fact]
		public unsafe void DoMcmcRecoversKnownParameters()
		{
			SampleKnown();
			Assert.InRange(Module1.dPrime, 1.4, 1.6);
			Assert.InRange(Module1.sdSignal, 1.15, 1.35);
			for (int k = 0; k < Module1.NCat - 1; k++)
			{
				// Each range is the true criterion -0.5, 0.5, 1.5 or 2.5, plus or minus 0.1.
				Assert.InRange(Module1.criteria[k], k - 0.6, k - 0.4);
			}
		}

		// With the fit set to the chance line, only the observed circles can draw above it:
		// hits outrun false alarms in these data, so a circle below the line is mirrored.
		[Fact]
		public void RocCirclesSitAboveTheChanceLine()
		{
			DispMCMC cf = SampleKnown();
			// d' = 0 with sd = 1 makes the fitted curve coincide with the diagonal.
			Module1.dPrime = 0;
			Module1.sdSignal = 1;
			Call(cf, "Draw_ROC");
			Bitmap bm = (Bitmap)((PictureBox)Field(cf, "pictureBox1")).Image;
			int x0 = (int)Field(cf, "x0"), y0 = (int)Field(cf, "y0"), gw = (int)Field(cf, "gw"), dark = 0;
			for (int x = x0 + 2; x < x0 + gw - 2; x++)
			{
				// Rows run from the top of the plot down to 4 pixels above the diagonal y0 - (x -
				// x0), which assumes a square plot of side gw.
				for (int y = y0 - gw + 2; y < y0 - (x - x0) - 4; y++)
				{
					dark += bm.GetPixel(x, y).GetBrightness() < 0.5 ? 1 : 0;
				}
			}
			Assert.InRange(dark, 10, 1000);
		}

		[Theory]
		[InlineData("Draw_ROC")]
		[InlineData("Draw_d_distri")]
		[InlineData("Draw_sgm_distri")]
		[InlineData("Draw_ki_distri")]
		public void EachGraphDrawsAPicture(string draw)
		{
			DispMCMC cf = SampleKnown();
			PictureBox box = (PictureBox)Field(cf, "pictureBox1");
			Image before = box.Image;
			Call(cf, draw);
			Bitmap bm = (Bitmap)box.Image;
			// A new Image object shows that the call replaced the picture instead of leaving it
			// untouched.
			Assert.NotSame(before, bm);
			int dark = 0;
			for (int x = 0; x < bm.Width; x++)
			{
				for (int y = 0; y < bm.Height; y++)
				{
					dark += bm.GetPixel(x, y).GetBrightness() < 0.5 ? 1 : 0;
				}
			}
			// The upper bound of half the pixels rules out a picture that is mostly or wholly
			// dark.
			Assert.InRange(dark, 20, bm.Width * bm.Height / 2);
		}
	}
}
