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
				SpectrumChart chart = UiTests.Find<SpectrumChart>(form);
				int updates = 0;
				chart.SpectrumChartUpdatedEvent += s => updates++;
				ISpectrum first = Specbar.NewSpectrum("first");
				ISpectrum second = Specbar.NewSpectrum("second");
				first.AddOverlay(second);
				Application.DoEvents();
				ListDictionary charts = UiTests.Field<ListDictionary>(chart, "slCharts");
				Assert.Equal(2, charts.Count);
				// the overlay is drawn with its spectrum
				Assert.Equal(2, UiTests.Field<OrderedDictionary>(charts[first], "dataSets").Count);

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
				Assert.Equal(1, charts.Count);
			}
			finally
			{
				form.Close();
				Specbar.CloseAllSpectra();
			}
		}
	}
}
