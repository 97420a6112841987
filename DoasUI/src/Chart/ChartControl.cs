/*
 * Draws channel-indexed data sets and markers, and turns mouse gestures into marker moves and
 * zooms. Sets and markers are kept in insertion order, which is also their drawing order. Changes
 * reach the screen through Redraw, which invalidates unless redraw is suspended, and OnPaint then
 * calls Draw. A left press near a marker edge starts a drag; otherwise it starts a channel
 * selection. Moves update the marker with its own events suspended and raise MarkerChangingEvent.
 * Release raises MarkerChangedEvent, or zooms when the selection spans more than one channel.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasUI.Chart
{
	public delegate void MarkerChanged(ChartControl ccSender, ChartMarker cmMarker);
	public delegate void ZoomChanged(ChartControl ccSender, int iLowLimit, int iHighLimit);
	public delegate void ChartControlChanged(ChartControl ccSender);

	/// <summary>
	/// A marker of a chart: a vertical line at a channel, or a range of Size channels from it.
	/// Changing its value or size raises Changed unless its events are suspended.
	/// </summary>
	public class ChartMarker
	{
		public enum ChartMarkerStyle { VerticalLine, VerticalRange, VerticalRangeLinesOnly }

		/// <summary>
		/// Raised by the Value and Size setters; ChartControl subscribes to it in AddMarker.
		/// </summary>
		internal event EventHandler Changed;

		private double fValue;
		private double fSize;
		/// <summary>
		/// Counter, so nested SuspendEvents calls need as many ResumeEvents calls; ResumeEvents
		/// never takes it below zero.
		/// </summary>
		private int iSuspendEvents;

		public string Label = "";
		public string Label2 = "";
		public int ID;
		public Color Color = Color.Black;
		public Color LabelColor = Color.Black;
		public ChartMarkerStyle Style = ChartMarkerStyle.VerticalLine;
		public bool Visible = true;

		/// <summary>The channel of the marker (the left edge of a range).</summary>
		public double Value
		{
			get { return fValue; }
			// Raises Changed on every set, even when the value stays the same.
			set { fValue = value; FireChanged(); }
		}

		/// <summary>The width of a range in channels.</summary>
		public double Size
		{
			get { return fSize; }
			set { fSize = value; FireChanged(); }
		}

		public void SuspendEvents() { iSuspendEvents++; }
		public void ResumeEvents() { if (iSuspendEvents > 0) iSuspendEvents--; }

		private void FireChanged()
		{
			if (iSuspendEvents <= 0 && Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Draws data sets over a channel axis with markers. Dragging a marker moves it (raising
	/// MarkerChangingEvent while moving and MarkerChangedEvent when dropped); dragging over the
	/// plot zooms into the channels selected, the right button zooms out to all channels.
	/// </summary>
	public class ChartControl : Control
	{
		public event MarkerChanged MarkerChangedEvent;
		public event MarkerChanged MarkerChangingEvent;
		public event ZoomChanged ZoomChangedEvent;
		public event ChartControlChanged ChartControlClickedEvent;
		public event ChartControlChanged ChartUpdatedEvent;

		private const int PlotMargin = 40;
		/// <summary>
		/// Each entry maps a key to object[] { IMonitoredArrayDouble, ChartStyle }; the position of
		/// an entry picks its pen colour.
		/// </summary>
		private readonly OrderedDictionary dataSets = new OrderedDictionary();
		private readonly OrderedDictionary markers = new OrderedDictionary();
		private IMonitoredArrayDouble madBase;
		/// <summary>
		/// A high limit of -1 means not zoomed: Draw and OnMouseDown then use the last channel of
		/// the longest set.
		/// </summary>
		private int iZoomLow, iZoomHigh = -1;
		private int iSuspendEvents, iSuspendRedraw;
		/// <summary>
		/// Non-null only while a marker edge is dragged; bDragRight tells whether it is the right
		/// edge of a range.
		/// </summary>
		private ChartMarker cmDragged;
		private bool bDragRight;
		/// <summary>
		/// -1 means no selection is in progress.
		/// </summary>
		private int iSelectStart = -1, iSelectEnd;

		public string AxisXLabel = "";
		public string AxisYLabel = "";
		public string Title = "";
		public ChartAxisMode ChartYAxis = ChartAxisMode.Auto;
		public double ChartYAxisMin, ChartYAxisMax;
		public bool DrawBaseIndex;
		public bool DrawNormalized;

		public ChartControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			BackColor = Color.White;
		}

		public IDictionary Markers
		{
			get { return markers; }
		}

		public int ZoomLow
		{
			get { return iZoomLow; }
		}

		public int ZoomHigh
		{
			get { return iZoomHigh; }
		}

		public void SuspendEvents() { iSuspendEvents++; }
		public void ResumeEvents() { if (iSuspendEvents > 0) iSuspendEvents--; }
		public void SuspendRedraw() { iSuspendRedraw++; }
		/// <summary>
		/// Invalidates only when the count returns to zero, so changes made while suspended are
		/// drawn once.
		/// </summary>
		public void ResumeRedraw() { if (iSuspendRedraw > 0 && --iSuspendRedraw == 0) Invalidate(); }

		/// <summary>The x values of the channels, shown on the axis while DrawBaseIndex is set.</summary>
		public void SetBaseValues(IMonitoredArrayDouble madValues)
		{
			madBase = madValues;
		}

		public void RemoveAllDataSets()
		{
			dataSets.Clear();
		}

		public void AddDataSet(string szKey, IMonitoredArrayDouble madData, ChartStyle csStyle)
		{
			// A null key becomes the current count, e.g. "2" after two sets. Adding a set does not
			// invalidate; UpdateChart shows it.
			dataSets[szKey ?? dataSets.Count.ToString()] = new object[] { madData, csStyle };
		}

		public void RemoveAllMarker()
		{
			// Unsubscribes each marker first, so a removed marker no longer raises chart events or
			// redraws.
			foreach (ChartMarker cm in markers.Values)
				cm.Changed -= new EventHandler(OnMarkerValueChanged);
			markers.Clear();
		}

		public void AddMarker(string szKey, ChartMarker cmMarker)
		{
			markers[szKey] = cmMarker;
			cmMarker.Changed += new EventHandler(OnMarkerValueChanged);
			Redraw();
		}

		public void Zoom(int iLowChannel, int iHighChannel)
		{
			// The limits are ordered: Zoom(50, 10) gives 10..50. The low limit is clamped at 0;
			// the high limit is not checked against the channel count.
			iZoomLow = Math.Max(0, Math.Min(iLowChannel, iHighChannel));
			iZoomHigh = Math.Max(iLowChannel, iHighChannel);
			if (iSuspendEvents <= 0 && ZoomChangedEvent != null)
				ZoomChangedEvent(this, iZoomLow, iZoomHigh);
			Redraw();
		}

		public void UpdateChart()
		{
			Redraw();
			if (iSuspendEvents <= 0 && ChartUpdatedEvent != null)
				ChartUpdatedEvent(this);
		}

		public bool IsPointInsideChart(Point p)
		{
			return PlotArea.Contains(p);
		}

		public double GetChannelValueFromPoint(int iX)
		{
			Rectangle rPlot = PlotArea;
			// Linear pixel-to-channel map over the zoom range. With plot left 60, width 400 and
			// zoom 0..200, x = 160 gives 100 * 200 / 400 = 50. Max(1, …) keeps the divisor
			// nonzero.
			return iZoomLow + (double)(iX - rPlot.Left) * (iZoomHigh - iZoomLow) / Math.Max(1, rPlot.Width);
		}

		public Image GetThumbnailImage(int iWidth, int iHeight)
		{
			// Renders at the control's own size, then scales the bitmap to the requested size.
			Bitmap bmp = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
			using (Graphics g = Graphics.FromImage(bmp))
				Draw(g, new Rectangle(Point.Empty, bmp.Size));
			Image thumbnail = new Bitmap(bmp, iWidth, iHeight);
			bmp.Dispose();
			return thumbnail;
		}

		public void PrintChart(PaintEventArgs e)
		{
			Draw(e.Graphics, e.ClipRectangle);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e.Graphics, ClientRectangle);
		}

		private Rectangle PlotArea
		{
			get { return PlotAreaIn(ClientRectangle); }
		}

		private static Rectangle PlotAreaIn(Rectangle rBounds)
		{
			// For a 500x300 bounds this gives (60, 20, 400, 240): 60 pixels on the left for the y
			// labels, and 40 each on the right and below.
			return new Rectangle(rBounds.Left + PlotMargin + 20, rBounds.Top + 20, Math.Max(1, rBounds.Width - 2 * PlotMargin - 20), Math.Max(1, rBounds.Height - PlotMargin - 20));
		}

		private int ChannelCount
		{
			get
			{
				int n = 0;
				// Length of the longest set; 0 when there are none.
				foreach (object[] set in dataSets.Values)
					n = Math.Max(n, ((IMonitoredArrayDouble)set[0]).Count);
				return n;
			}
		}

		private void Redraw()
		{
			if (iSuspendRedraw <= 0)
				Invalidate();
		}

		private void OnMarkerValueChanged(object sender, EventArgs e)
		{
			if (iSuspendEvents <= 0 && MarkerChangedEvent != null)
				MarkerChangedEvent(this, (ChartMarker)sender);
			Redraw();
		}

		private void Draw(Graphics g, Rectangle rBounds)
		{
			g.FillRectangle(Brushes.White, rBounds);
			Rectangle rPlot = PlotAreaIn(rBounds);
			// Forcing iHigh at least one above iLow keeps X from dividing by zero. A single
			// channel is drawn over 0..1.
			int iLow = iZoomLow, iHigh = iZoomHigh >= 0 ? iZoomHigh : ChannelCount - 1;
			if (iHigh <= iLow)
				iHigh = iLow + 1;

			// y range over the visible channels
			double fMin = ChartYAxisMin, fMax = ChartYAxisMax;
			// Auto mode, or a manual range with max <= min, takes the range from the scaled data
			// of the visible channels.
			if (ChartYAxis == ChartAxisMode.Auto || fMax <= fMin)
			{
				fMin = double.MaxValue;
				fMax = double.MinValue;
				foreach (object[] set in dataSets.Values)
				{
					IMonitoredArrayDouble data = (IMonitoredArrayDouble)set[0];
					double fScale = Scale(data);
					for (int i = iLow; i <= iHigh && i < data.Count; i++)
					{
						double f = data[i] * fScale;
						fMin = Math.Min(fMin, f);
						fMax = Math.Max(fMax, f);
					}
				}
				// No data gives 0..2; a flat set at 5 gives 4..6.
				if (fMax <= fMin)
				{
					fMin = fMax == double.MinValue ? 0 : fMin - 1;
					fMax = fMin + 2;
				}
			}

			using (Font font = new Font(FontFamily.GenericSansSerif, 7f))
			{
				g.DrawRectangle(Pens.Gray, rPlot);
				g.DrawString(Title, font, Brushes.Black, rBounds.Left + 4, rBounds.Top + 4);
				g.DrawString(AxisYLabel, font, Brushes.Black, rBounds.Left + 2, rPlot.Top);
				g.DrawString(AxisXLabel, font, Brushes.Black, rPlot.Left + rPlot.Width / 2, rPlot.Bottom + 16);
				g.DrawString(fMax.ToString("g4"), font, Brushes.Black, rBounds.Left + 2, rPlot.Top + 12);
				g.DrawString(fMin.ToString("g4"), font, Brushes.Black, rBounds.Left + 2, rPlot.Bottom - 10);
				g.DrawString(AxisValue(iLow), font, Brushes.Black, rPlot.Left, rPlot.Bottom + 2);
				g.DrawString(AxisValue(iHigh), font, Brushes.Black, rPlot.Right - 40, rPlot.Bottom + 2);

				// Colours cycle by set order, so a sixth set is blue again.
				Color[] colors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple };
				int k = 0;
				foreach (object[] set in dataSets.Values)
				{
					IMonitoredArrayDouble data = (IMonitoredArrayDouble)set[0];
					double fScale = Scale(data);
					using (Pen pen = new Pen(colors[k++ % colors.Length]))
					{
						PointF? last = null;
						for (int i = iLow; i <= iHigh && i < data.Count; i++)
						{
							double f = data[i] * fScale;
							PointF p = new PointF(X(rPlot, i, iLow, iHigh), (float)(rPlot.Bottom - (f - fMin) / (fMax - fMin) * rPlot.Height));
							// Points draws a 2x2 box at each point; any other style joins
							// consecutive points, and the first point only starts the line.
							if ((ChartStyle)set[1] == ChartStyle.Points)
								g.DrawRectangle(pen, p.X - 1, p.Y - 1, 2, 2);
							else if (last.HasValue)
								g.DrawLine(pen, last.Value, p);
							last = p;
						}
					}
				}

				foreach (ChartMarker cm in markers.Values)
				{
					if (!cm.Visible)
						continue;
					// x2 is the right edge. VerticalRange adds a translucent fill;
					// VerticalRangeLinesOnly draws both edges without one.
					float x1 = X(rPlot, cm.Value, iLow, iHigh), x2 = X(rPlot, cm.Value + cm.Size, iLow, iHigh);
					using (Pen pen = new Pen(cm.Color))
					using (Brush label = new SolidBrush(cm.LabelColor))
					{
						if (cm.Style == ChartMarker.ChartMarkerStyle.VerticalRange)
							using (Brush fill = new SolidBrush(Color.FromArgb(40, cm.Color)))
								g.FillRectangle(fill, Math.Min(x1, x2), rPlot.Top, Math.Abs(x2 - x1), rPlot.Height);
						g.DrawLine(pen, x1, rPlot.Top, x1, rPlot.Bottom);
						g.DrawString(cm.Label, font, label, x1 + 2, rPlot.Top + 2);
						if (cm.Style != ChartMarker.ChartMarkerStyle.VerticalLine)
						{
							g.DrawLine(pen, x2, rPlot.Top, x2, rPlot.Bottom);
							g.DrawString(cm.Label2, font, label, x2 + 2, rPlot.Top + 14);
						}
					}
				}
			}
		}

		private static float X(Rectangle rPlot, double fChannel, int iLow, int iHigh)
		{
			return (float)(rPlot.Left + (fChannel - iLow) * rPlot.Width / (iHigh - iLow));
		}

		private string AxisValue(int iChannel)
		{
			// The base value is shown only when DrawBaseIndex is set and the channel lies inside
			// the base array; otherwise the channel number is shown.
			if (DrawBaseIndex && madBase != null && iChannel >= 0 && iChannel < madBase.Count)
				return madBase[iChannel].ToString("g6");
			return iChannel.ToString();
		}

		// the factor of a data set: normalized, each set is scaled to its maximum, so overlays of
		// different size share one axis
		private double Scale(IMonitoredArrayDouble data)
		{
			double fMax = 0;
			if (DrawNormalized)
				for (int k = 0; k < data.Count; k++)
					fMax = Math.Max(fMax, Math.Abs(data[k]));
			// Returns 1 when not normalized or when the set is all zero. A peak of |-4| gives
			// 0.25, so it plots at magnitude 1.
			return fMax > 0 ? 1.0 / fMax : 1.0;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Raised for every button, before zoom or drag handling.
			if (ChartControlClickedEvent != null)
				ChartControlClickedEvent(this);
			if (e.Button == MouseButtons.Right)
			{
				// The right button resets the zoom to all channels, 0..ChannelCount-1.
				Zoom(0, ChannelCount - 1);
				return;
			}
			Rectangle rPlot = PlotArea;
			// The first visible marker in insertion order with an edge within 3 pixels of the
			// press wins; its left edge is tested before its right.
			foreach (ChartMarker cm in markers.Values)
			{
				if (!cm.Visible)
					continue;
				int iHigh = iZoomHigh >= 0 ? iZoomHigh : ChannelCount - 1;
				if (Math.Abs(X(rPlot, cm.Value, iZoomLow, Math.Max(iHigh, iZoomLow + 1)) - e.X) <= 3)
				{
					cmDragged = cm;
					bDragRight = false;
					return;
				}
				if (cm.Style != ChartMarker.ChartMarkerStyle.VerticalLine && Math.Abs(X(rPlot, cm.Value + cm.Size, iZoomLow, Math.Max(iHigh, iZoomLow + 1)) - e.X) <= 3)
				{
					cmDragged = cm;
					bDragRight = true;
					return;
				}
			}
			if (IsPointInsideChart(e.Location))
				iSelectStart = iSelectEnd = (int)Math.Round(GetChannelValueFromPoint(e.X));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (cmDragged != null)
			{
				double fChannel = GetChannelValueFromPoint(e.X);
				// Suspending the marker's events keeps OnMarkerValueChanged from raising
				// MarkerChangedEvent on every move; only MarkerChangingEvent is raised until
				// release.
				cmDragged.SuspendEvents();
				if (bDragRight)
					cmDragged.Size = fChannel - cmDragged.Value;
				else
					cmDragged.Value = fChannel;
				cmDragged.ResumeEvents();
				if (iSuspendEvents <= 0 && MarkerChangingEvent != null)
					MarkerChangingEvent(this, cmDragged);
				Redraw();
			}
			else if (iSelectStart >= 0)
				iSelectEnd = (int)Math.Round(GetChannelValueFromPoint(e.X));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (cmDragged != null)
			{
				ChartMarker cm = cmDragged;
				// Cleared before the event is raised, so handlers see the drag as finished.
				cmDragged = null;
				if (iSuspendEvents <= 0 && MarkerChangedEvent != null)
					MarkerChangedEvent(this, cm);
				Redraw();
			}
			else if (iSelectStart >= 0)
			{
				int iStart = iSelectStart;
				iSelectStart = -1;
				// Only a selection wider than one channel zooms, e.g. 40 to 42 zooms to 40..42; a
				// plain click does nothing.
				if (Math.Abs(iSelectEnd - iStart) > 1)
					Zoom(iStart, iSelectEnd);
			}
		}
	}
}
