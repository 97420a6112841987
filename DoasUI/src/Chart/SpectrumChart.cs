/*
 * Shows a set of spectra as a grid of ChartControl panels inside one scrollable panel, keeping
 * each chart's data, zoom and draggable markers in step with its ISpectrum in both directions.
 * Spectrum events (data, marker, multi-chart, disposing) redraw or rebuild the matching chart, and
 * chart events (marker drag, zoom, click) are written back into the spectrum and re-raised as this
 * control's own events. alSpecs fixes the order and grid position of the charts, and slCharts maps
 * each spectrum to its chart; the two are always added to and removed from together. Static
 * EnableAll* properties broadcast marker visibility to every live instance through static events.
 * Calls from other threads are marshalled onto the UI thread with Invoke once the handle exists.
 */
namespace DoasUI.Chart
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Collections;
	using DoasCore.Utils;
	using DoasCore.Math;
	using DoasCore.Math.Fit;
	using DoasCore.Spectra;

    using System.ComponentModel;
    using System.Collections.Specialized;
    using System.Windows.Forms;

    public class SpectrumChart : System.Windows.Forms.Panel, System.IDisposable
    {
        /// <summary>
        /// Static events shared by every instance; each constructor subscribes to them and Dispose
        /// unsubscribes, so setting a static EnableAll* property updates all live charts.
        /// </summary>
        protected delegate void MarkerOptionChanged();
        protected static event MarkerOptionChanged EnableAllFitMarkerChanged;
        protected static event MarkerOptionChanged EnableAllMarkerChanged;
        protected static event MarkerOptionChanged EnableAllMathMarkerChanged;
        protected static event MarkerOptionChanged EnableAllODMarkerChanged;
        protected static event MarkerOptionChanged EnableAllRangeMarkersChanged;
        /// <summary>
        /// Raised after a marker the user moved has been written back into its spectrum, unless
        /// events are suspended.
        /// </summary>
        public delegate void SpectrumMarkerChanged(ISpectrum spec, ChartMarker cmSender);
        public event SpectrumMarkerChanged SpectrumMarkerChangedEvent;
        /// <summary>
        /// Raised after a chart's zoom has been copied into the spectrum's MinChannel and
        /// MaxChannel.
        /// </summary>
        public delegate void SpectrumZoomChanged(ISpectrum spec, int iLowLimit, int iHighLimit);
        public event SpectrumZoomChanged SpectrumZoomChangedEvent;
        /// <summary>
        /// Shared signature for the selection-changed and chart-updated notifications, both
        /// carrying the spectrum of the chart concerned.
        /// </summary>
        public delegate void SpectrumChartChanged(DoasCore.Spectra.ISpectrum spec);
        public event SpectrumChartChanged SelectedSpectrumChangedEvent;
        public event SpectrumChartChanged SpectrumChartUpdatedEvent;

        /// <summary>
        /// Per-instance visibility flags take the static defaults current when the instance is
        /// created; later static changes reach them through the EnableAll* event handlers.
        /// </summary>
        protected bool bEnableMathMarker = EnableAllMathMarker;
        protected bool bEnableMarker = EnableAllMarker;
        protected bool bEnableFitMarker = EnableAllFitMarker;
        protected bool bEnableOpticalDensityMarker = EnableAllODMarker;
        protected bool bEnableRangeMarkers = EnableAllRangeMarkers;

        /// <summary>
        /// Marker IDs are bit values so a fit-range marker can carry Fit in its low bits and its
        /// 1-based range number in the upper 16 bits.
        /// </summary>
        protected enum MarkerIDs
        {
            Marker = 1,
            OD_Left = 2,
            OD_Center = 4,
            OD_Right = 8,
            Math = 16,
            Fit = 32
        }
        
        /// <summary>
        /// Spectra in display order; the index of a spectrum here is its cell in the chart grid,
        /// and index 0 is the primary spectrum used for thumbnails and multi-chart updates.
        /// </summary>
        protected ArrayList alSpecs = new ArrayList();
        /// <summary>
        /// Maps each ISpectrum in alSpecs to its ChartControl; FindSpectrum searches it by value
        /// for the reverse lookup.
        /// </summary>
        protected ListDictionary slCharts = new ListDictionary();

        /// <summary>
        /// Nesting counter; while above zero, none of the public events are raised.
        /// </summary>
        protected int iSuspendEvents;
        /// <summary>
        /// Index into alSpecs of the selected chart; reset to 0 whenever a chart is added or
        /// removed.
        /// </summary>
        protected int iSelectedIndex;
        /// <summary>
        /// Re-entrancy guard set while chart marker values are written into a spectrum, so the
        /// resulting spectrum marker notification does not rebuild the markers being dragged.
        /// </summary>
        protected bool bModifySpectrum;
        /// <summary>
        /// Nesting counter; while above zero, RedrawChart and LayoutCharts return at once, and
        /// ResumeRedraw redraws everything when it drops to zero.
        /// </summary>
        protected int iSuspendRedraw;

        /// <summary>
        /// Size of one grid cell, computed by PrepareChartLayout and applied to every chart.
        /// </summary>
        protected Size sizeChart;
        protected int iChartsPerRow;
        protected int iChartsPerCol;

        /// <summary>
        /// Lower bounds on a cell; when the panel is too small for the grid the charts keep these
        /// sizes and AutoScroll provides scroll bars.
        /// </summary>
        protected int minChartWidth = 300;
        protected int minChartHeight = 250;

        /// <summary>
        /// Marker whose label currently carries the appended position and intensity info; reset to
        /// the main marker whenever SetChartMarker rebuilds markers.
        /// </summary>
        protected ChartMarker cmSelectedInfoMarker;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Defaults for the static broadcast flags: the main marker and range fill are shown, fit,
        /// math and OD markers are hidden.
        /// </summary>
        protected static bool bEnableAllFitMarker = false;
        protected static bool bEnableAllMarker = true;
        protected static bool bEnableAllMathMarker = false;
        protected static bool bEnableAllODMarker = false;
        protected static bool bEnableAllRangeMarkers = true;

		public SpectrumChart()
		{
			InitializeComponent();
            this.AutoScroll = true;

            // Subscribing to static events keeps this instance reachable from them until Dispose
            // removes the handlers.
            EnableAllFitMarkerChanged += new MarkerOptionChanged(SpectrumChart_EnableAllFitMarkerChanged);
            EnableAllMarkerChanged += new MarkerOptionChanged(SpectrumChart_EnableAllMarkerChanged);
            EnableAllMathMarkerChanged += new MarkerOptionChanged(SpectrumChart_EnableAllMathMarkerChanged);
            EnableAllODMarkerChanged += new MarkerOptionChanged(SpectrumChart_EnableAllODMarkerChanged);
            EnableAllRangeMarkersChanged += new MarkerOptionChanged(SpectrumChart_EnableAllRangeMarkersChanged);
            
            // With no spectra yet, the grid is one cell the size of the panel, 416 by 304 after
            // InitializeComponent.
            PrepareChartLayout(this.Size, 0);
		}

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // A new delegate with the same target and method compares equal, so these lines remove
            // the handlers added in the constructor and release this instance from the static
            // events.
            EnableAllFitMarkerChanged -= new MarkerOptionChanged(SpectrumChart_EnableAllFitMarkerChanged);
            EnableAllMarkerChanged -= new MarkerOptionChanged(SpectrumChart_EnableAllMarkerChanged);
            EnableAllMathMarkerChanged -= new MarkerOptionChanged(SpectrumChart_EnableAllMathMarkerChanged);
            EnableAllODMarkerChanged -= new MarkerOptionChanged(SpectrumChart_EnableAllODMarkerChanged);
            EnableAllRangeMarkersChanged -= new MarkerOptionChanged(SpectrumChart_EnableAllRangeMarkersChanged);

            if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.Name = "SpectrumChart";
            this.Size = new System.Drawing.Size(416, 304);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.SpectrumChart_Layout);
            this.DoubleClick += new System.EventHandler(this.SpectrumChart_DoubleClick);
		}
		#endregion

        #region Events

        /// <summary>
        /// Linear search by reference over the chart map; returns null for a chart not owned by
        /// this panel.
        /// </summary>
        private DoasCore.Spectra.ISpectrum FindSpectrum(ChartControl ccChart)
        {

            foreach (DictionaryEntry o in slCharts)
            {
                if (o.Value == ccChart)
                {
                    return (ISpectrum)o.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Handles a finished marker move on a chart: writes the marker into the spectrum first,
        /// then notifies listeners.
        /// </summary>
        private void OnMarkerChanged(ChartControl ccChart, ChartMarker cmSender)
        {
            ISpectrum spec = FindSpectrum(ccChart);

            this.SetSpectrumMarker(spec, cmSender);

            this.FireSpectrumMarkerChangedEvent(spec, cmSender);


        }

        /// <summary>
        /// A null marker tells SetSpectrumMarker to copy the chart's zoom limits into the spectrum.
        /// </summary>
        private void OnZoomChanged(ChartControl ccChart, int iLowLimit, int iHighLimit)
        {
            ISpectrum spec = FindSpectrum(ccChart);

            this.SetSpectrumMarker(spec, null);

            this.FireSpectrumZoomChangedEvent(spec, iLowLimit, iHighLimit);
        }

        /// <summary>
        /// Listeners are called only when events are not suspended and at least one is attached.
        /// </summary>
        private void FireSpectrumMarkerChangedEvent(ISpectrum specData, ChartMarker cmSender)
        {
            if (iSuspendEvents <= 0 && SpectrumMarkerChangedEvent != null)
            {
                SpectrumMarkerChangedEvent(specData, cmSender);
            }
        }

        private void FireSpectrumZoomChangedEvent(ISpectrum specData, int iLowLimit, int iHighLimit)
        {
            if (iSuspendEvents <= 0 && SpectrumZoomChangedEvent != null)
            {
                SpectrumZoomChangedEvent(specData, iLowLimit, iHighLimit);
            }
        }


        #endregion

        #region RemoveSpectrumCharts
        /// <summary>
        /// Calls nest; each SuspendEvents needs a matching ResumeEvents.
        /// </summary>
        public void SuspendEvents()
        {
            iSuspendEvents++;
        }

        public void ResumeEvents()
        {
            // Clamped at zero so an extra ResumeEvents cannot leave the counter negative and
            // swallow a later suspend.
            iSuspendEvents--;
            if (iSuspendEvents < 0)
            {
                iSuspendEvents = 0;
            }

        }


        public void AddSpectrumChart(ISpectrum specSender)
        {
            AddSpectrumChart(specSender, false);
        }

        /// <summary>
        /// Adds the spectrum's chart and, when asked, one chart for each of its MultiCharts, in
        /// that order after it.
        /// </summary>
        public void AddSpectrumChart(ISpectrum specSender, bool addMultiCharts)
        {
            this.AddSpectrumChartInternal(specSender);

            // A null or empty MultiCharts list adds only the primary chart.
            if (addMultiCharts && specSender.MultiCharts != null && specSender.MultiCharts.Count > 0)
            {
                foreach (ISpectrum spec in specSender.MultiCharts)
                {
                    this.AddSpectrumChartInternal(spec);
                }
            }

        }

        protected delegate void SpectrumChartCallback(ISpectrum specSender);

        /// <summary>
        /// Creates the chart for a spectrum, or for a spectrum already shown only re-places and
        /// re-sizes its chart to the current grid.
        /// </summary>
        protected void AddSpectrumChartInternal(ISpectrum specData)
        {
            ChartControl ccChart;
            int iNumber;

            // Before the handle exists there is no UI thread to marshal to, so the call runs
            // directly; afterwards a call from another thread is re-run synchronously through
            // Invoke.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                SpectrumChartCallback m = new SpectrumChartCallback(this.AddSpectrumChartInternal);

                this.Invoke(m, new object[] { specData });
            }
            else
            {
                ccChart = null;
                // Duplicates are ignored; adding the same spectrum twice yields one chart.
                if (!alSpecs.Contains(specData))
                {
                    alSpecs.Add(specData);
                    this.AddEvents(specData);

                    ccChart = new ChartControl();
                    // The spectrum's index in alSpecs picks its grid cell, e.g. index 4 with three
                    // charts per row lands in column 1, row 1.
                    ccChart.Location = GetChartLocation(alSpecs.IndexOf(specData));
                    ccChart.Size = sizeChart;
                    slCharts.Add(specData, ccChart);
                    this.AddChartEvents(ccChart);

                    // Data is drawn before the markers are built, and the chart joins Controls
                    // only after both are ready.
                    this.RedrawChart(specData);
                    this.SetChartMarker(specData);
                    this.Controls.Add(ccChart);


                    // Any add resets the selection to the first chart.
                    iSelectedIndex = 0;

                }
                else
                {
                    // Existing chart: only its position and size are brought up to date below.
                    ccChart = (ChartControl)slCharts[specData];
                }

                iNumber = alSpecs.IndexOf(specData);

                // The location is compared first so an unchanged chart is not moved.
                if (!ccChart.Location.Equals(this.GetChartLocation(iNumber)))
                {
                    ccChart.Location = GetChartLocation(alSpecs.IndexOf(specData));

                }

                if (!ccChart.Size.Equals(sizeChart))
                {

                    ccChart.Size = this.sizeChart;
                }
            }

        }

        /// <summary>
        /// Removes a spectrum's chart: unhooks both sides' events, drops it from both collections
        /// and disposes the control; unknown spectra are ignored.
        /// </summary>
        public void RemoveSpectrumChart(ISpectrum specData)
        {

            if (this.IsHandleCreated && this.InvokeRequired)
            {
                SpectrumChartCallback m = new SpectrumChartCallback(this.RemoveSpectrumChart);

                this.Invoke(m, new object[] { specData });
            }
            else
            {
                if (alSpecs.Contains(specData))
                {
                    // Spectrum events are detached before the chart goes away so a late spectrum
                    // notification cannot reach a disposed chart.
                    RemoveEvents(specData);
                    alSpecs.Remove(specData);
                    ChartControl ccChart = (ChartControl)slCharts[specData];
                    this.RemoveChartEvents(ccChart);
                    Controls.Remove(ccChart);
                    slCharts.Remove(specData);
                    ccChart.Dispose();
                    iSelectedIndex = 0;
                    // Redraws every remaining chart; skipped while redraws are suspended.
                    this.RedrawChart();

                }
            }
        }

        protected delegate void ChartCallback();
        /// <summary>
        /// Removes and disposes every chart, detaches from every spectrum and resets the grid to a
        /// single cell.
        /// </summary>
        public void RemoveAllSpectrumCharts()
        {

            if (this.IsHandleCreated && this.InvokeRequired)
            {
                ChartCallback m = new ChartCallback(this.RemoveAllSpectrumCharts);

                this.Invoke(m, null);
            }
            else
            {
                ChartControl chart;

                foreach (DictionaryEntry o in slCharts)
                {
                    chart = (ChartControl)o.Value;
                    RemoveChartEvents(chart);
                    this.Controls.Remove(chart);
                    chart.Dispose();
                }

                // The map is cleared after the loop because a ListDictionary cannot be modified
                // while it is being enumerated.
                slCharts.Clear();

                foreach (ISpectrum spec in alSpecs)
                {
                    RemoveEvents(spec);
                }

                alSpecs.Clear();
                iSelectedIndex = 0;
                this.RedrawChart();

                // One chart is assumed so the next added chart gets a full-panel cell.
                PrepareChartLayout(this.Size, 1);
            }
        }

        /// <summary>
        /// Wires a chart's marker, zoom, click, update and double-click events to this panel;
        /// RemoveChartEvents must detach the same set.
        /// </summary>
        private void AddChartEvents(ChartControl ccChart)
        {
            ccChart.MarkerChangedEvent += new MarkerChanged(this.OnMarkerChanged);
            ccChart.MarkerChangingEvent += new MarkerChanged(this.ccChart_MarkerChangingEvent);
            ccChart.ZoomChangedEvent += new ZoomChanged(this.OnZoomChanged);
            ccChart.ChartControlClickedEvent += new ChartControlChanged(OnChartControlClicked);
            ccChart.ChartUpdatedEvent += new ChartControlChanged(OnChartUpdated);
            ccChart.DoubleClick += new System.EventHandler(this.SpectrumChart_DoubleClick);
        }

        /// <summary>
        /// Mirrors AddChartEvents exactly; equal delegates are removed, so each handler added there
        /// is released here.
        /// </summary>
        private void RemoveChartEvents(ChartControl ccChart)
        {
            ccChart.MarkerChangedEvent -= new MarkerChanged(this.OnMarkerChanged);
            ccChart.MarkerChangingEvent -= new MarkerChanged(this.ccChart_MarkerChangingEvent);
            ccChart.ZoomChangedEvent -= new ZoomChanged(this.OnZoomChanged);
            ccChart.ChartControlClickedEvent -= new ChartControlChanged(OnChartControlClicked);
            ccChart.ChartUpdatedEvent -= new ChartControlChanged(OnChartUpdated);
            ccChart.DoubleClick -= new System.EventHandler(this.SpectrumChart_DoubleClick);
        }

        #endregion

        /// <summary>
        /// Null when the index is out of range, which includes an empty panel.
        /// </summary>
        public ISpectrum SelectedSpectrum
        {
            get
            {
                if (iSelectedIndex < 0 || iSelectedIndex >= alSpecs.Count)
                {
                    return null;
                }
                else
                {
                    return (ISpectrum)alSpecs[iSelectedIndex];
                }
            }
        }

        /// <summary>
        /// Redraws every chart.
        /// </summary>
        public void RedrawChart()
        {
            RedrawChart((ISpectrum)null);
        }
        /// <summary>
        /// Rebuilds one chart (or all when the argument is null) from its spectrum: base values,
        /// axes, main data set, overlays and zoom, then refreshes the panel.
        /// </summary>
        public void RedrawChart(ISpectrum specRedraw)
        {
            if (this.IsDisposed)
            {
                return;
            }

            // While redraws are suspended the call is dropped, not queued; ResumeRedraw redraws
            // all charts afterwards.
            if (iSuspendRedraw > 0)
            {
                return;
            }

            // Marshals to the UI thread and returns, so the body below only runs on it.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                SpectrumChartCallback m = new SpectrumChartCallback(this.RedrawChart);
                
                this.Invoke(m, new object[]{specRedraw});

                return;
            }
            
            ISpectrum spec;
			ChartControl chart;
			Vector vecWave;
			Vector vecOtherWave;
            Vector vecTemp;
            double re;
            int i;
			CubicSplineFunction csf;
			Vector vecIntensities;

			foreach(ISpectrum specData in alSpecs)
			{
                // A null argument matches every spectrum.
                if (specRedraw == null || specData == specRedraw)
                {

                    chart = (ChartControl)slCharts[specData];

                    // Chart events stay suspended while its data, axes and zoom are rewritten and
                    // are resumed just before UpdateChart.
                    chart.SuspendEvents();
                    lock (chart)
                    {
                        vecWave = specData.Wavelength.ToVector();
                        // Wavelengths serve as the chart's base values, but channel-index
                        // labelling is only enabled when they are valid and the static
                        // ShowWavelength flag is on.
                        chart.SetBaseValues(specData.Wavelength);
                        if (specData.IsWavelengthValid && bShowWavelength)
                        {

                            chart.DrawBaseIndex = true;
                        }
                        else
                        {
                            chart.DrawBaseIndex = false;
                        }

                        chart.AxisXLabel = specData.ChartXAxisLabel;
                        chart.AxisYLabel = specData.ChartYAxisLabel;
                        chart.ChartYAxis = specData.ChartYAxis;
                        chart.ChartYAxisMax = specData.ChartYAxisMax;
                        chart.ChartYAxisMin = specData.ChartYAxisMin;

                        // Data sets are cleared only when the spectrum has intensities; overlays
                        // below are added on top of the main set.
                        if (specData.Intensity != null)
                        {
                            chart.RemoveAllDataSets();
                            chart.AddDataSet(specData.ObjectKey, specData.Intensity, specData.ChartDrawStyle);
                        }

                        // Overlays are drawn normalized only when there is at least one overlay
                        // and the spectrum asks for rescaling.
                        if (specData.Overlays.Count > 0 && specData.OverlayMode == OverlayMode.RescaleOverlay)
                        {
                            chart.DrawNormalized = true;
                        }
                        else
                        {
                            chart.DrawNormalized = false;
                        }

                        foreach (ISpectrum overlay in specData.Overlays)
                        {
                            // An overlay is resampled onto the spectrum's channels when both have
                            // valid wavelengths or when the channel counts differ; otherwise its
                            // intensities are added as they are.
                            if (((specData.IsWavelengthValid && overlay.IsWavelengthValid) || overlay.NChannel != specData.NChannel))
                            {
                                // Without usable wavelengths on both sides the overlay is
                                // resampled by channel position instead of wavelength.
                                if (!specData.IsWavelengthValid || !overlay.IsWavelengthValid)
                                {
                                    vecOtherWave = new Vector(specData.NChannel);
                                    // Ratio of channel counts, e.g. an overlay of 2048 channels on
                                    // a spectrum of 1024 gives 2, so spectrum channel 10 samples
                                    // the overlay at position 20.
                                    re = (double)overlay.NChannel / (double)specData.NChannel;
                                    for (i = 0; i < vecOtherWave.Size; i++)
                                    {
                                        vecOtherWave[i] = i * re;
                                    }

                                    vecTemp = new Vector(overlay.NChannel);
                                    vecTemp.Wedge(0, 1);

                                }
                                else
                                {
                                    // Both wavelength scales valid: the overlay, keyed by its own
                                    // wavelengths, is evaluated at the spectrum's wavelengths.
                                    vecOtherWave = vecWave;
                                    vecTemp = overlay.Wavelength.ToVector();
                                }

                                // A cubic spline through the overlay's points is evaluated at the
                                // target positions, giving one value per spectrum channel.
                                csf = new CubicSplineFunction(vecTemp, overlay.Intensity.ToVector());
                                vecIntensities = new Vector(vecOtherWave.Size);
                                csf.GetValues(vecOtherWave, vecIntensities);

                                chart.AddDataSet(overlay.ObjectKey, new MonitoredArrayDouble(vecIntensities), overlay.ChartDrawStyle);
                            }
                            else
                            {
                                // Same channel count and not both wavelength-calibrated: channels
                                // are taken to line up one to one.
                                chart.AddDataSet(overlay.ObjectKey, overlay.Intensity, overlay.ChartDrawStyle);
                            }


                        }


                        // The spectrum's stored zoom is reapplied after the data sets are
                        // replaced.
                        chart.Zoom(specData.MinChannel, specData.MaxChannel);
                        chart.Title = specData.ObjectKey;
                        chart.ResumeEvents();
                        chart.UpdateChart();
                    }
                }
			}
			
			// Repaints the whole panel once after all requested charts are updated.
			this.Refresh();
		}

        /// <summary>
        /// Subscribes this panel to a spectrum's data, marker, multi-chart and disposing events;
        /// RemoveEvents detaches the same four.
        /// </summary>
        protected void AddEvents(ISpectrum specData)
        {
            specData.SpectrumDataChangedEvent += new SpectrumChangedEventHandler(this.OnSpectrumDataChanged);
            specData.SpectrumMarkerChangedEvent += new SpectrumPropertyChangedEventHandler(this.OnSpectrumMarkerChanged);
            specData.SpectrumMultiChartChangedEvent += new SpectrumChangedEventHandler(OnSpectrumMultiChartChanged);
            specData.SpectrumDisposingEvent += new SpectrumChangedEventHandler(OnSpectrumDisposing);
        }

        protected void RemoveEvents(ISpectrum specData)
        {
            specData.SpectrumDataChangedEvent -= new SpectrumChangedEventHandler(this.OnSpectrumDataChanged);
            specData.SpectrumMarkerChangedEvent -= new SpectrumPropertyChangedEventHandler(this.OnSpectrumMarkerChanged);
            specData.SpectrumMultiChartChangedEvent -= new SpectrumChangedEventHandler(OnSpectrumMultiChartChanged);
            specData.SpectrumDisposingEvent -= new SpectrumChangedEventHandler(OnSpectrumDisposing);
        }


        /// <summary>
        /// A data change on a spectrum redraws only that spectrum's chart, on the UI thread.
        /// </summary>
        public void OnSpectrumDataChanged(ISpectrum specSender)
		{
            if (this.IsDisposed)
            {
                return;
            }

            if (this.IsHandleCreated && this.InvokeRequired)
            {
                SpectrumChartCallback m = new SpectrumChartCallback(this.OnSpectrumDataChanged);

                this.Invoke(m, new object[] { specSender });

                return;
            }

            this.RedrawChart(specSender);
		
		
		}

        /// <summary>
        /// When the primary spectrum's multi-chart list changes, charts of spectra no longer listed
        /// are removed and charts for newly listed ones are added.
        /// </summary>
        protected void OnSpectrumMultiChartChanged(ISpectrum specSender)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.IsHandleCreated && this.InvokeRequired)
            {
                SpectrumChartCallback m = new SpectrumChartCallback(this.OnSpectrumMultiChartChanged);

                this.Invoke(m, new object[] { specSender });

                return;
            }

            // Only the primary spectrum at index 0 drives the multi-chart set; notifications from
            // other spectra are ignored.
            if (specSender == alSpecs[0])
            {
                int i;
                ISpectrum specMulti;
                this.SuspendRedraw();
                // Starts at 1 so the primary chart is never removed here.
                for (i = 1; i < alSpecs.Count; i++)
                {
                    specMulti = (ISpectrum)alSpecs[i];
                    if (!specSender.MultiCharts.Contains(specMulti))
                    {
                        RemoveSpectrumChart(specMulti);
                        // Removal shifts the following spectra down one index, so the loop steps
                        // back to examine the spectrum now at this index.
                        i--;
                        if (i >= alSpecs.Count)
                        {
                            break;
                        }
                    }
                }
                // Re-adding existing spectra is harmless: they are only re-placed in the grid.
                AddSpectrumChart(specSender);
                foreach (ISpectrum specData in specSender.MultiCharts)
                {
                    AddSpectrumChart(specData);
                }
                // Redraws all charts once, then PerformLayout reaches LayoutCharts, which was
                // skipped while redraws were suspended.
                this.ResumeRedraw();
                this.PerformLayout();

            }
        }

		/// <summary>
		/// Rebuilds a chart's markers when its spectrum reports a marker change.
		/// </summary>
		public void OnSpectrumMarkerChanged(ISpectrum specSender, object objPropertyKey)
		{
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                SpectrumPropertyChangedEventHandler m = new SpectrumPropertyChangedEventHandler(this.OnSpectrumMarkerChanged);

                object[] objParam = new object[] { specSender, objPropertyKey };

                this.Invoke(m, objParam);

                return;
            }

            // Ignored while SetSpectrumMarker is writing chart markers into the spectrum, which
            // would otherwise rebuild the markers being dragged.
            if (bModifySpectrum)
            {
                return;
            }

            this.SetChartMarker(specSender);
            this.Refresh();

        }

        /// <summary>
        /// Discards and recreates all markers of a spectrum's chart from its current values: the
        /// main marker, three OD lines, one range per fit range and the math range.
        /// </summary>
        protected void SetChartMarker(ISpectrum specData)
        {
            if (alSpecs.Contains(specData))
            {
                ChartControl ccChart = (ChartControl)slCharts[specData];
                ccChart.SuspendRedraw();
                ccChart.SuspendEvents();

                // Markers are rebuilt from scratch, so a chart never keeps markers for fit ranges
                // the spectrum no longer has.
                ccChart.RemoveAllMarker();

                // Alpha value.
                int iA = 128;


                ///////// Marker

                // Marker color.
                iA = 128;

                ChartMarker cm = new ChartMarker();
                cm.Label = "Marker";
                cm.ID = (int)MarkerIDs.Marker;
                // The fresh main marker becomes the info-label holder, as the previous holder was
                // just removed with the other markers.
                cmSelectedInfoMarker = cm;
                cm.Color = Color.FromArgb(iA, Color.Black);
                cm.LabelColor = Color.FromArgb(200, Color.Black);
                cm.Style = ChartMarker.ChartMarkerStyle.VerticalLine;
                cm.Value = specData.Marker;
                cm.Visible = bEnableMarker;

                ccChart.AddMarker(cm.Label, cm);

                /////// OD
                cm = new ChartMarker();
                cm.Label = "OD right";
                cm.ID = (int)MarkerIDs.OD_Right;
                cm.Color = Color.FromArgb(iA, Color.Red);
                cm.LabelColor = Color.FromArgb(200, Color.Red);
                cm.Style = ChartMarker.ChartMarkerStyle.VerticalLine;
                cm.Value = specData.OpticalDensityRight;
                cm.Visible = bEnableOpticalDensityMarker;
                // A value of -1 hides the OD marker regardless of the OD visibility flag.
                if (cm.Value == -1)
                {
                    cm.Visible = false;
                }
                ccChart.AddMarker(cm.Label, cm);

                cm = new ChartMarker();
                cm.Label = "OD center";
                cm.ID = (int)MarkerIDs.OD_Center;
                cm.Color = Color.FromArgb(iA, Color.Red);
                cm.LabelColor = Color.FromArgb(200, Color.Red);
                cm.Style = ChartMarker.ChartMarkerStyle.VerticalLine;
                cm.Value = specData.OpticalDensityCenter;
                cm.Visible = bEnableOpticalDensityMarker;
                if (cm.Value == -1)
                {
                    cm.Visible = false;
                }

                ccChart.AddMarker(cm.Label, cm);

                cm = new ChartMarker();
                cm.Label = "OD left";
                cm.ID = (int)MarkerIDs.OD_Left;
                cm.Color = Color.FromArgb(iA, Color.Red);
                cm.LabelColor = Color.FromArgb(200, Color.Red);
                cm.Style = ChartMarker.ChartMarkerStyle.VerticalLine;
                cm.Value = specData.OpticalDensityLeft;
                cm.Visible = bEnableOpticalDensityMarker;
                if (cm.Value == -1)
                {
                    cm.Visible = false;
                }

                ccChart.AddMarker(cm.Label, cm);

                //////// Fit Ranges
                iA = 96;

                // Fit ranges are numbered from 1; the number is packed into the marker ID and used
                // in the labels.
                int ii = 1;
                foreach (IRange range in specData.FitRanges)
                {
                    cm = new ChartMarker();
                    // e.g. the first range gives 32 | (1 << 16) = 65568; SetSpectrumMarker decodes
                    // the 1 back to list index 0.
                    cm.ID = (int)MarkerIDs.Fit | (ii << 16);
                    cm.Label = "Fit " + ii;
                    // Both labels show the same number; the post-increment moves to the next range
                    // afterwards.
                    cm.Label2 = "Fit " + (ii++);
                    cm.Color = Color.FromArgb(iA, Color.Maroon);
                    cm.LabelColor = Color.FromArgb(200, Color.Maroon);
                    // The style is fixed when the marker is created, which is why changing
                    // EnableRangeMarkers rebuilds all markers.
                    if (EnableRangeMarkers)
                    {
                        cm.Style = ChartMarker.ChartMarkerStyle.VerticalRange;
                    }
                    else
                    {
                        cm.Style = ChartMarker.ChartMarkerStyle.VerticalRangeLinesOnly;
                    }
                    
                    cm.Value = range.LimitLow;
                    cm.Size = range.LimitHigh - range.LimitLow;
                    cm.Visible = bEnableFitMarker;
                    ccChart.AddMarker(cm.Label, cm);
                }


                // Math marker.
                iA = 64;

                // The math range marker spans MathLow to MathHigh and its visibility follows
                // EnableMathMarker.
                cm = new ChartMarker();
                cm.Label = "Math";
                cm.Label2 = "Math";
                cm.ID = (int)MarkerIDs.Math;
                cm.Color = Color.FromArgb(iA, Color.Green);
                cm.LabelColor = Color.FromArgb(196, Color.Green);
                if (EnableRangeMarkers)
                {
                    cm.Style = ChartMarker.ChartMarkerStyle.VerticalRange;
                }
                else
                {
                    cm.Style = ChartMarker.ChartMarkerStyle.VerticalRangeLinesOnly;
                }
                cm.Value = specData.MathLow;
                cm.Size = specData.MathHigh - specData.MathLow;
                cm.Visible = this.EnableMathMarker;

                ccChart.AddMarker(cm.Label, cm);


                // Reapplies the spectrum's zoom before events and redrawing resume.
                ccChart.Zoom(specData.MinChannel, specData.MaxChannel);
                ccChart.ResumeEvents();
                ccChart.ResumeRedraw();


            }
        }

        /// <summary>
        /// Writes a moved chart marker, or with a null marker the chart's zoom, back into the
        /// spectrum and snaps the marker to the stored value.
        /// </summary>
        protected void SetSpectrumMarker(ISpectrum specData, ChartMarker cmData)
        {
            // Hidden markers are not written back, and a nested call during an ongoing write
            // returns at once.
            if ((cmData != null && cmData.Visible == false) || bModifySpectrum)
            {
                return;
            }

            if (alSpecs.Contains(specData))
            {
                // Set before any spectrum property is written so OnSpectrumMarkerChanged ignores
                // the resulting notifications.
                bModifySpectrum = true;
                ChartControl ccChart = (ChartControl)slCharts[specData];
                ccChart.SuspendRedraw();

                // Null marker means a zoom change: the chart's zoom limits become the spectrum's
                // channel limits.
                if (cmData == null)
                {
                    specData.MinChannel = ccChart.ZoomLow;
                    specData.MaxChannel = ccChart.ZoomHigh;
                }
                else
                {
                    // The range edges are rounded to whole channels, e.g. Value 10.4 and Size 5.3
                    // store MathLow 10 and MathHigh round(15.7) = 16, and the marker snaps to 10
                    // with size 6.
                    if (cmData.ID == (int)MarkerIDs.Math)
                    {
                        specData.MathHigh = (int)Math.Round(cmData.Value + cmData.Size);
                        specData.MathLow = (int)Math.Round(cmData.Value);

                        cmData.SuspendEvents();
                        cmData.Value = specData.MathLow;
                        cmData.Size = specData.MathHigh - specData.MathLow;
                        cmData.ResumeEvents();
                    }

                    else if (cmData.ID == (int)MarkerIDs.Marker)
                    {
                        // The main marker keeps two decimals; the marker is then set to the stored
                        // value with its events suspended so the snap is not reported as a new
                        // move.
                        specData.Marker = Math.Round(cmData.Value, 2);
                        cmData.SuspendEvents();
                        cmData.Value = specData.Marker;
                        cmData.ResumeEvents();
                    }

                    else if (cmData.ID == (int)MarkerIDs.OD_Left)
                    {
                        // OD positions are stored as whole channels; Math.Round rounds halves to
                        // even, so 2.5 becomes 2.
                        specData.OpticalDensityLeft = (int)Math.Round(cmData.Value);
                        cmData.SuspendEvents();
                        cmData.Value = specData.OpticalDensityLeft;
                        cmData.ResumeEvents();
                    }

                    else if (cmData.ID == (int)MarkerIDs.OD_Center)
                    {
                        specData.OpticalDensityCenter = (int)Math.Round(cmData.Value);
                        cmData.SuspendEvents();
                        cmData.Value = specData.OpticalDensityCenter;
                        cmData.ResumeEvents();

                    }

                    else if (cmData.ID == (int)MarkerIDs.OD_Right)
                    {
                        specData.OpticalDensityRight = (int)Math.Round(cmData.Value);
                        cmData.SuspendEvents();
                        cmData.Value = specData.OpticalDensityRight;
                        cmData.ResumeEvents();

                    }

                    else if ((cmData.ID & (int)MarkerIDs.Fit) != 0)
                    {
                        // Recovers the 1-based range number from the upper 16 bits and converts it
                        // to a list index; out-of-range numbers are ignored.
                        int iRange = (cmData.ID >> 16) & 0xffff;
                        iRange--;
                        if (iRange >= 0 && iRange < specData.FitRanges.Count)
                        {
                            // A new Range with both rounded edges replaces the list entry.
                            Range range = new Range();
                            range.LimitLow = (int)Math.Round(cmData.Value);
                            range.LimitHigh = (int)Math.Round(cmData.Value + cmData.Size);
                            specData.FitRanges[iRange] = range;

                            cmData.SuspendEvents();
                            cmData.Value = range.LimitLow;
                            cmData.Size = range.LimitHigh - range.LimitLow;
                            cmData.ResumeEvents();

                        }

                    }


                }

                ccChart.ResumeRedraw();

                this.Refresh();
                // Cleared only after the refresh, so notifications raised during the writes and
                // the repaint are still ignored.
                bModifySpectrum = false;
            }

        }

        /// <summary>
        /// Relays the panel's own Layout event to LayoutCharts with the panel's current size.
        /// </summary>
        private void SpectrumChart_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            Control ctChart = (Control)sender;

            this.LayoutCharts(ctChart.Size);


        }


        /// <summary>
        /// Shows or hides the math marker on every chart and passes the flag to each spectrum.
        /// </summary>
        public bool EnableMathMarker
        {
            get
            {
                return this.bEnableMathMarker;
            }
            set
            {
                this.bEnableMathMarker = value;

                // Guard held while spec.EnableMathMarker is set so a marker notification from the
                // spectrum does not rebuild the markers.
                this.bModifySpectrum = true;

                foreach (ISpectrum spec in alSpecs)
                {
                    ChartControl ccChart = (ChartControl)slCharts[spec];
                    spec.SuspendEvents();
                    foreach (DictionaryEntry m in ccChart.Markers)
                    {
                        ChartMarker cm = (ChartMarker)m.Value;
                        if (cm.ID == (int)MarkerIDs.Math)
                        {
                            cm.Visible = value;
                        }
                    }
                    // Spectrum events are suspended around this write and resumed right after.
                    spec.EnableMathMarker = bEnableMathMarker;
                    spec.ResumeEvents();



                }

                this.bModifySpectrum = false;

            }
        }
        /// <summary>
        /// Shows or hides the main marker on every chart without rebuilding markers.
        /// </summary>
        public bool EnableMarker
        {
            get
            {
                return this.bEnableMarker;
            }
            set
            {
                this.bEnableMarker = value;


                foreach (ISpectrum spec in alSpecs)
                {
                    ChartControl ccChart = (ChartControl)slCharts[spec];
                    spec.SuspendEvents();
                    foreach (DictionaryEntry m in ccChart.Markers)
                    {
                        ChartMarker cm = (ChartMarker)m.Value;
                        if (cm.ID == (int)MarkerIDs.Marker)
                        {
                            cm.Visible = this.bEnableMarker;
                        }
                    }

                    spec.ResumeEvents();



                }

            }
        }

        /// <summary>
        /// One flag controls all three OD markers; markers at -1 are made visible here too when the
        /// flag is set.
        /// </summary>
        public bool EnableODMarker
        {
            get
            {
                return this.bEnableOpticalDensityMarker;
            }
            set
            {
                this.bEnableOpticalDensityMarker = value;


                foreach (ISpectrum spec in alSpecs)
                {
                    ChartControl ccChart = (ChartControl)slCharts[spec];
                    spec.SuspendEvents();
                    foreach (DictionaryEntry m in ccChart.Markers)
                    {
                        ChartMarker cm = (ChartMarker)m.Value;
                        if (cm.ID == (int)MarkerIDs.OD_Center || cm.ID == (int)MarkerIDs.OD_Left ||
                            cm.ID == (int)MarkerIDs.OD_Right)
                        {
                            cm.Visible = this.bEnableOpticalDensityMarker;
                        }
                    }

                    spec.ResumeEvents();



                }

            }
        }
        /// <summary>
        /// Fit markers are found by the Fit bit, so every fit range marker matches whatever its
        /// range number.
        /// </summary>
        public bool EnableFitMarker
        {
            get
            {
                return this.bEnableFitMarker;
            }
            set
            {
                this.bEnableFitMarker = value;


                foreach (ISpectrum spec in alSpecs)
                {
                    ChartControl ccChart = (ChartControl)slCharts[spec];
                    spec.SuspendEvents();
                    foreach (DictionaryEntry m in ccChart.Markers)
                    {
                        ChartMarker cm = (ChartMarker)m.Value;
                        if ((cm.ID & (int)MarkerIDs.Fit) != 0)
                        {
                            cm.Visible = this.bEnableFitMarker;
                        }
                    }

                    spec.ResumeEvents();



                }

            }
        }

        /// <summary>
        /// Clicking a chart selects its spectrum; the event fires only when the selection actually
        /// changes.
        /// </summary>
        private void OnChartControlClicked(ChartControl ccChart)
        {

            ISpectrum spec = FindSpectrum(ccChart);
            int iNewSelectedIndex = this.alSpecs.IndexOf(spec);
            if (iNewSelectedIndex != iSelectedIndex)
            {
                iSelectedIndex = iNewSelectedIndex;

                this.FireSelectedSpectrumChanged(spec);
            }
        }


        private void FireSelectedSpectrumChanged(ISpectrum specData)
        {
            if (iSuspendEvents <= 0 && SelectedSpectrumChangedEvent != null)
            {
                SelectedSpectrumChangedEvent(specData);
            }
        }

        public System.Drawing.Image GetThumbnailImage(Size sizeImage)
        {
            return GetThumbnailImage(sizeImage.Width, sizeImage.Height);
        }
        /// <summary>
        /// The thumbnail is always taken from the first chart only; null when there are no charts.
        /// </summary>
        public System.Drawing.Image GetThumbnailImage(int iSizeX, int iSizeY)
        {
            if (alSpecs.Count <= 0)
            {
                return null;
            }
            else
            {
                ChartControl ccChart = (ChartControl)slCharts[alSpecs[0]];
                return ccChart.GetThumbnailImage(iSizeX, iSizeY);
            }

        }

        private void FireSpectrumChartUpdated(ISpectrum specData)
        {
            if (iSuspendEvents <= 0 && SpectrumChartUpdatedEvent != null)
            {
                SpectrumChartUpdatedEvent(specData);
            }
        }
        /// <summary>
        /// Forwards a chart's update notification as the spectrum-level event.
        /// </summary>
        private void OnChartUpdated(ChartControl ccChart)
        {
            this.FireSpectrumChartUpdated(FindSpectrum(ccChart));
        }

        /// <summary>
        /// A disposing spectrum has its chart removed, unless this panel is already disposed.
        /// </summary>
        private void OnSpectrumDisposing(ISpectrum specData)
        {
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                SpectrumChartCallback m = new SpectrumChartCallback(this.OnSpectrumDisposing);

                this.Invoke(m, new object[] { specData });

                return;
            }

            if (this.IsDisposed)
            {
                return;
            }

            this.RemoveSpectrumChart(specData);

        }

        /// <summary>
        /// Nests with ResumeRedraw; while suspended, redraws and layouts are skipped.
        /// </summary>
        private void SuspendRedraw()
        {
            this.iSuspendRedraw++;

        }
        /// <summary>
        /// Clamped at zero; reaching zero redraws every chart once.
        /// </summary>
        private void ResumeRedraw()
        {
            iSuspendRedraw--;
            if (iSuspendRedraw < 0)
            {
                iSuspendRedraw = 0;
            }
            if (iSuspendRedraw == 0)
            {
                this.RedrawChart();
            }
        }


        /// <summary>
        /// Sizes the grid for the number of charts in the primary spectrum's MultiCharts list.
        /// </summary>
        private void PrepareChartLayout(Size newSize, ISpectrum specPrimary)
        {
            PrepareChartLayout(newSize, specPrimary.MultiCharts.Count);
        }

        /// <summary>
        /// Picks rows and columns for the given chart count and derives the cell size from the
        /// panel size, bounded below by the minimum chart size.
        /// </summary>
        private void PrepareChartLayout(Size newSize, int iNumCharts)
        {
            iChartsPerRow = 1;
            iChartsPerCol = 1;

            // Starts from a square grid of floor(sqrt(n)) per side, at least 1; e.g. 5 charts give
            // 2 by 2.
            iChartsPerRow = iChartsPerCol = (int)Math.Max(Math.Sqrt(iNumCharts), 1);

            // Too few cells: one extra column on a wide panel, one extra row on a tall one; 5
            // charts on a wide panel become 3 columns by 2 rows.
            if (iChartsPerRow * iChartsPerCol < iNumCharts)
            {
                if (newSize.Width >= newSize.Height)
                {
                    iChartsPerRow++;
                }
                else
                {
                    iChartsPerCol++;
                }
                // Still too few, e.g. 7 charts with 3 by 2: both sides take the larger count,
                // giving 3 by 3.
                if (iChartsPerRow * iChartsPerCol < iNumCharts)
                {
                    iChartsPerCol = iChartsPerRow = Math.Max(iChartsPerCol, iChartsPerRow);
                }
            }

            // e.g. 900 by 600 with 3 by 2 gives 300 by 300; 600 by 400 with the same grid would
            // give 200 by 200 but is raised to 300 by 250.
            int iWidth = Math.Max(newSize.Width / iChartsPerRow, minChartWidth);
            int iHeight = Math.Max(newSize.Height / iChartsPerCol, minChartHeight);

            sizeChart = new Size(iWidth, iHeight);

        }

        /// <summary>
        /// Fills rows left to right; iY holds the column and iX the row, e.g. chart 4 with 3 per
        /// row is placed at column 1, row 1.
        /// </summary>
        private Point GetChartLocation(int iChartNo)
        {

            int iY = iChartNo % iChartsPerRow;
            int iX = iChartNo / iChartsPerRow;
            return new Point(iY * sizeChart.Width, iX * sizeChart.Height);


        }


        /// <summary>
        /// Recomputes the grid for all current charts and moves and sizes each one into its cell in
        /// alSpecs order.
        /// </summary>
        private void LayoutCharts(Size newSize)
        {
            if (iSuspendRedraw > 0)
            {
                return;
            }

            // Scrolls to the origin first so cell positions are not offset by the current scroll
            // position.
            this.AutoScrollPosition = new Point(0, 0);
            PrepareChartLayout(newSize, alSpecs.Count);


            int i = 0;
            ChartControl ccChart;
            foreach(ISpectrum spec in alSpecs)
            {
                ccChart = (ChartControl)slCharts[spec];
                ccChart.Location = this.GetChartLocation(i);
                ccChart.Size = sizeChart;
                i++;
            }
        }

        /// <summary>
        /// Read by RedrawChart only; changing it affects charts on their next redraw.
        /// </summary>
        protected static bool bShowWavelength = true;
        public static bool ShowWavelength
        {
            get
            {
                return bShowWavelength;
            }
            set
            {
                bShowWavelength = value;
            }
        }

        /// <summary>
        /// Prints all charts by laying them out for the panel size and drawing each one into its
        /// cell on the given graphics.
        /// </summary>
        public void PrintChart(System.Windows.Forms.PaintEventArgs e)
        {
            this.LayoutCharts(this.Size);

            ChartControl ccChart;
            Rectangle recSource;
            Rectangle recDest;
            System.Drawing.Drawing2D.GraphicsContainer graphCont;


            foreach(ISpectrum spec in alSpecs)
            {
                ccChart = (ChartControl)slCharts[spec];
                
                recSource = new Rectangle(new Point(0, 0), ccChart.Size);
                recDest = new Rectangle(ccChart.Location, ccChart.Size);
                
                // The container maps the chart's own origin onto its cell, so the chart draws in
                // local coordinates.
                graphCont = e.Graphics.BeginContainer(recDest, recSource, System.Drawing.GraphicsUnit.Pixel);
                ccChart.PrintChart(new PaintEventArgs(e.Graphics, recDest));
                e.Graphics.EndContainer(graphCont);
            }
        }

        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Setting any EnableAll* property stores the value and then raises the matching static
        /// event, which sets the instance property on every subscribed chart.
        /// </summary>
        public static bool EnableAllFitMarker
        {
            get
            {
                return bEnableAllFitMarker;
            }
            set
            {
                bEnableAllFitMarker = value;
                if(EnableAllFitMarkerChanged != null)
                {
                    EnableAllFitMarkerChanged();
                }
            }
        }
        public static bool EnableAllMarker
        {
            get
            {
                return bEnableAllMarker;
            }
            set
            {
                bEnableAllMarker = value;
                if(EnableAllMarkerChanged != null)
                {
                    EnableAllMarkerChanged();
                }
                
            }
        }
        public static bool EnableAllMathMarker
        {
            get
            {
                return bEnableAllMathMarker;
            }
            set
            {
                bEnableAllMathMarker = value;
                if(EnableAllMathMarkerChanged != null)
                {
                    EnableAllMathMarkerChanged();
                }
                
            }
        }
        public static bool EnableAllODMarker
        {
            get
            {
                return bEnableAllODMarker;
            }
            set
            {
                bEnableAllODMarker = value;
                if(EnableAllODMarkerChanged != null)
                {
                    EnableAllODMarkerChanged();
                }
            }
        }

        /// <summary>
        /// These handlers copy the new static value into this instance's property, whose setter
        /// updates the markers.
        /// </summary>
        private void SpectrumChart_EnableAllFitMarkerChanged()
        {
            this.EnableFitMarker = EnableAllFitMarker;
        }

        private void SpectrumChart_EnableAllMarkerChanged()
        {
            this.EnableMarker = EnableAllMarker;
        }

        private void SpectrumChart_EnableAllMathMarkerChanged()
        {
            this.EnableMathMarker = EnableAllMathMarker;
        }

        private void SpectrumChart_EnableAllODMarkerChanged()
        {
            this.EnableODMarker = EnableAllODMarker;
        }

        public static bool EnableAllRangeMarkers
        {
            get
            {
                return bEnableAllRangeMarkers;
            }
            set
            {
                bEnableAllRangeMarkers = value;

                if (EnableAllRangeMarkersChanged != null)
                {
                    EnableAllRangeMarkersChanged();
                }
            }
        }



        /// <summary>
        /// Changing the range style rebuilds all markers, since style is chosen when a marker is
        /// created.
        /// </summary>
        public bool EnableRangeMarkers
        {
            get
            {
                return this.bEnableRangeMarkers;
            }
            set
            {
                this.bEnableRangeMarkers = value;

                foreach(ISpectrum specData in alSpecs)
                {
                    this.SetChartMarker(specData);
                }

                this.Refresh();
            }
        }

        private void SpectrumChart_EnableAllRangeMarkersChanged()
        {
            this.EnableRangeMarkers = EnableAllRangeMarkers;
        }

        /// <summary>
        /// While a line-style marker is being dragged, appends its position and intensity to its
        /// label and strips that info from the marker that showed it before.
        /// </summary>
        private void ccChart_MarkerChangingEvent(ChartControl ccChart, ChartMarker cmMarker)
        {
            string szLabel = "";


            if (cmMarker.Style == ChartMarker.ChartMarkerStyle.VerticalLine ||
                cmMarker.Style == ChartMarker.ChartMarkerStyle.VerticalRangeLinesOnly)
            {
                // Only one marker shows the info text at a time: the previous holder's labels are
                // cut back to their first line.
                if (cmMarker != this.cmSelectedInfoMarker)
                {
                    if (cmSelectedInfoMarker.Label.IndexOf(Environment.NewLine) >= 0)
                    {
                        cmSelectedInfoMarker.Label = cmSelectedInfoMarker.Label.Substring(0, cmSelectedInfoMarker.Label.IndexOf(Environment.NewLine));
                    }
                    if (cmSelectedInfoMarker.Style == ChartMarker.ChartMarkerStyle.VerticalRangeLinesOnly)
                    {
                        if (cmSelectedInfoMarker.Label2.IndexOf(Environment.NewLine) >= 0)
                        {
                            cmSelectedInfoMarker.Label2 = cmSelectedInfoMarker.Label2.Substring(0, cmSelectedInfoMarker.Label2.IndexOf(Environment.NewLine));
                        }
                    }
                    cmSelectedInfoMarker = cmMarker;
                }

                cmMarker.SuspendEvents();
                szLabel = "";
                
                // Keeps only the text before the first line break so repeated drags do not stack
                // info lines.
                int iPos = cmMarker.Label.IndexOf(Environment.NewLine);
                if (iPos >= 0)
                {
                    szLabel = cmMarker.Label.Substring(0, iPos);
                }
                else
                {
                    szLabel = cmMarker.Label;
                }

                // A blank line separates the name from the info for the marker's start position.
                cmMarker.Label = szLabel + Environment.NewLine + Environment.NewLine + szChart_GetInfoLabel(ccChart, cmMarker, 0);
                
                // For a lines-only range the second label shows the info at the far edge, Value
                // plus Size.
                if (cmMarker.Style == ChartMarker.ChartMarkerStyle.VerticalRangeLinesOnly)
                {
                    szLabel = "";

                    iPos = cmMarker.Label2.IndexOf(Environment.NewLine);
                    if (iPos >= 0)
                    {
                        szLabel = cmMarker.Label2.Substring(0, iPos);
                    }
                    else
                    {
                        szLabel = cmMarker.Label2;
                    }

                    cmMarker.Label2 = szLabel + Environment.NewLine + Environment.NewLine + szChart_GetInfoLabel(ccChart, cmMarker, cmMarker.Size);

                }

                cmMarker.ResumeEvents();
            }


        }
        /// <summary>
        /// Builds the info text for a marker position by interpolating wavelength and intensity
        /// linearly between the two neighbouring channels.
        /// </summary>
        private string szChart_GetInfoLabel(ChartControl ccChart, ChartMarker cmMarker, double Offset)
        {
            ISpectrum spec = FindSpectrum(ccChart);


            // e.g. Value 10.25 with offset 0 gives x 10.25, channels 10 and 11, weight 0.25, so
            // the result is three quarters of channel 10 plus one quarter of channel 11.
            double x = Math.Round(cmMarker.Value + Offset, 2);
            int i = Convert.ToInt32(Math.Floor(x));
            int i2 = i + 1;
            i = Math.Max(i, 0);
            i = Math.Min(i, spec.NChannel - 1);

            i2 = Math.Max(i2, 0);
            i2 = Math.Min(i2, spec.NChannel - 1);

            // Both channel indices are clamped to the spectrum before lookup, so a position past
            // either end reads the first or last channel.
            double ii = x - i;

            double re = spec.Wavelength[i] * (1 - ii) + spec.Wavelength[i2] * ii;
            double y = spec.Intensity[i] * (1 - ii) + spec.Intensity[i2] * ii;

            // The wavelength part is included only for a wavelength-calibrated spectrum; intensity
            // is shown in exponent form with three decimals.
            if (spec.IsWavelengthValid)
            {
                return "[X:" + x.ToString("f2") + " (" + re.ToString("f2") + "nm) Y:" + y.ToString("e3") + "]";
            }
            else
            {
                return "[X:" + x.ToString("f2") + " Y:" + y.ToString("e3") + "]";
            }


        }

        /// <summary>
        /// Double-clicking inside a chart's plot area moves its spectrum's main marker to the
        /// channel under the cursor; double-clicks on the panel itself do nothing here.
        /// </summary>
        private void SpectrumChart_DoubleClick(object sender, System.EventArgs e)
        {
            if (sender is ChartControl)
            {
                ChartControl ccChart = (ChartControl)sender;
                // Screen coordinates are converted to panel coordinates and then to the chart's
                // local coordinates by subtracting its location.
                Point p = Control.MousePosition;
                p = this.PointToClient(p);
                p.X = p.X - ccChart.Location.X;
                p.Y = p.Y - ccChart.Location.Y;

                // Setting spec.Marker goes through the spectrum, whose marker notification then
                // rebuilds the chart markers through OnSpectrumMarkerChanged.
                if (ccChart.IsPointInsideChart(p))
                {
                    double re = ccChart.GetChannelValueFromPoint(p.X);
                    ISpectrum spec = FindSpectrum(ccChart);
                    spec.Marker = re;
                }
            }
        }


        



    }
}
