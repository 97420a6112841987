using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using DoasCore.Spectra;
using DoasUI;
using DoasUI.Chart;
using Xunit;

namespace DoasTests
{
	public class ChartTests : Licensed
	{
		[Fact]
		public void J39_SpectraGetChartsThatFollowThem()
		{
			Specbar.CloseAllSpectra();
			MainForm form = new MainForm();
			try
			{
				form.Show();
				TabControl pages = UiTests.Field<TabControl>(form, "tabSpectra");
				ISpectrum first = Specbar.NewSpectrum("first");
				ISpectrum second = Specbar.NewSpectrum("second");
				first.AddOverlay(second);
				Application.DoEvents();
				Assert.Equal(2, pages.TabPages.Count);
				Assert.Equal("second", pages.TabPages[1].Text);
				SpectrumChart chart = (SpectrumChart)pages.TabPages[0].Controls[0];
				int updates = 0;
				chart.SpectrumChartUpdatedEvent += s => updates++;
				ListDictionary charts = UiTests.Field<ListDictionary>(chart, "slCharts");
				// the overlay is drawn with its spectrum
				Assert.Equal(2, UiTests.Field<OrderedDictionary>(charts[first], "dataSets").Count);

				// each spectrum's page shows its multi-charts, and a change on one keeps the others
				ListDictionary secondCharts = UiTests.Field<ListDictionary>(pages.TabPages[1].Controls[0], "slCharts");
				second.AddMultiChart(new Spectrum());
				first.AddMultiChart(new Spectrum());
				Application.DoEvents();
				Assert.Equal(2, secondCharts.Count);
				Assert.Equal(2, charts.Count);

				// the current spectrum's page comes to the front, and a chosen page makes its spectrum current
				Specbar.CurrentSpectrum = second;
				Assert.Same(pages.TabPages[1], pages.SelectedTab);
				pages.SelectedIndex = 0;
				Assert.Same(first, Specbar.CurrentSpectrum);

				int before = updates;
				first.Intensity[3] = 42.0;
				Assert.True(updates > before);

				ChartControl control = (ChartControl)charts[first];
				ChartMarker marker = (ChartMarker)control.Markers["Marker"];
				marker.Value = 123.0;
				Assert.Equal(123.0, first.Marker);

				control.Zoom(10, 50);
				Assert.Equal(10, first.MinChannel);
				Assert.Equal(50, first.MaxChannel);

				Image thumbnail = chart.GetThumbnailImage(64, 48);
				Assert.Equal(new Size(64, 48), thumbnail.Size);

				Specbar.Spectra.Remove("second");
				Assert.Equal(1, pages.TabPages.Count);
			}
			finally
			{
				form.Close();
				Specbar.CloseAllSpectra();
			}
		}
	}
}
