/*
 * Reads one band of a GOME Level 1 file through a native library and returns it as a Spectrum, so
 * it can act as a read-only IFormatter. Deserialize opens the file by the FileStream's path with
 * the nested GOMELevel1Native wrapper. For the two per-pixel data types it walks the pixels from
 * start to stop by the step, adding one row per pixel while a progress bar runs; for the two
 * Fraunhofer types it reads a single row. Band, pixel range, step and data type are instance
 * settings whose setters also overwrite static defaults, so each new instance starts with the
 * values last set on any instance. The native handle lives only inside Deserialize and is closed
 * in its finally block.
 */
using System;
using System.Runtime.Serialization;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using DoasCore.Utils;
using DoasCore.Spectra;

namespace DoasCore.IO
{
	/// <summary>Implementation of <see cref="IFormatter"/> to read Level 1
	/// files from the GOME satellite. Only deserialization is supported.
	/// </summary>
	public class GOMELevel1File : IFormatter
	{
		/// <summary>Data type.</summary>
		public enum SpectrumDataType
		{ 
			/// <summary>Spectrum values.</summary>
			Spectrum,
			/// <summary>Spectrum error values.</summary>
			SpectrumError,
			/// <summary>Fraunhofer spectrum.</summary>
			Fraunhofer,
			/// <summary>Fraunhofer spectrum errors.</summary>
			FraunhoferError 
		}; 

		/// <summary>Type of band.</summary>
		public enum BandType
		{ 
			/// <summary>Band 1A.</summary>
			BAND_1A, 
			/// <summary>Band 1B.</summary>
			BAND_1B, 
			/// <summary>Band 2A.</summary>
			BAND_2A, 
			/// <summary>Band 2B.</summary>
			BAND_2B, 
			/// <summary>Band 3.</summary>
			BAND_3, 
			/// <summary>Band 4.</summary>
			BAND_4, 
			/// <summary>Blind 1A.</summary>
			BLIND_1A, 
			/// <summary>Straylight 1A.</summary>
			STRAYLIGHT_1A, 
			/// <summary>Straylight 1B.</summary>
			STRAYLIGHT_1B, 
			/// <summary>Straylight 2A.</summary>
			STRAYLIGHT_2A 
		};

		/// <summary>The default measurement band.</summary>
		public static BandType DefaultBand = BandType.BAND_3;
		/// <summary>The default start pixel.</summary>
		public static int DefaultStartPixel = 0;
		/// <summary>The default stop pixel.</summary>
		public static int DefaultStopPixel = -1;
		/// <summary>The default pixel step.</summary>
		public static int DefaultPixelStep = 1;
		/// <summary>The default measurement type.</summary>
		public static SpectrumDataType DefaultDataType = SpectrumDataType.Spectrum;

		/// <summary>
		/// These three members are only stored and returned by their properties; Deserialize and
		/// Serialize never read them.
		/// </summary>
		private SerializationBinder	sbBinder;
		private ISurrogateSelector	ssSurogate;
		private StreamingContext	scContext = new StreamingContext();

		/// <summary>
		/// Each instance copies the static defaults once, at construction, so later changes to a
		/// default do not reach instances that already exist.
		/// </summary>
		private BandType						btBand			= DefaultBand;
		private int									iStartPixel		= DefaultStartPixel;
		/// <summary>
		/// The stop default of -1 means "to the end of the orbit": in Deserialize, -1 &lt;=
		/// StartPixel always holds after clamping, so the stop becomes PixelsPerOrbit - 1.
		/// </summary>
		private int									iStopPixel		= DefaultStopPixel;
		private int									iPixelStep		= DefaultPixelStep;
		private SpectrumDataType						sdtType			= DefaultDataType;

		/// <summary>Constructor.</summary>
		public GOMELevel1File()
		{
		}

		/// <summary>Serialization is not supported.</summary>
		public void Serialize( System.IO.Stream serializationStream, object graph )
		{
			// Serialize throws in every case: InvalidObjectException for a non-spectrum graph,
			// otherwise NotImplementedException.
			if ( !( graph is ISpectrum ) )
				throw new InvalidObjectException();

			throw new NotImplementedException( "Serialization to a GOME level 1 stream is not supported." );
		}

		/// <summary>Gets/sets SerializationBinder. Currently unused.</summary>
		[ Browsable( false ) ]
		public SerializationBinder Binder
		{
			get { return sbBinder; }
			set { sbBinder = value; }
		}
		/// <summary>Gets/sets StreamingContext. Currently unused.</summary>
		[ Browsable( false ) ]
		public StreamingContext Context
		{
			get { return scContext; }
			set { scContext = value; }
		}
		/// <summary>Gets/sets ISurrogateSelector. Currently unused.</summary>
		[ Browsable( false ) ]
		public ISurrogateSelector SurrogateSelector
		{
			get { return ssSurogate; }
			set { ssSurogate = value; }
		}

		/// <summary>Imports the Level 1 record as an ISpectrum object.</summary>
		/// <param name="serializationStream">The stream object to read from.</param>
		public object Deserialize( System.IO.Stream serializationStream )
		{
			// Only a FileStream can be read, because the native library opens the file again by
			// its path (fs.Name). Any other stream gives null rather than an exception, and the
			// stream's own position and contents are never used.
			if ( !( serializationStream is System.IO.FileStream ) )
				return null;

			GOMELevel1Native glf = new GOMELevel1Native();

			System.IO.FileStream fs = (System.IO.FileStream)serializationStream;
			// If the file cannot be opened, null is returned before any Spectrum exists, so there
			// is nothing to clean up.
			if ( !glf.Open( fs.Name, btBand ) )
				return null;

			Spectrum spc = new Spectrum(false);
			// SuspendEvents is paired with the ResumeEvents in the finally block, which runs on
			// every exit after this point, including a cancel or a null return.
			spc.SuspendEvents();
			spc.Name = System.IO.Path.GetFileNameWithoutExtension( fs.Name );

			try
			{
				// The range is clamped by writing the fields directly, not through the setters, so
				// the static defaults keep the user's values while this instance keeps the clamped
				// ones. With 1000 pixels per orbit, a start of 1200 becomes 0 and a stop of -1
				// becomes 999. A start of 0 also lands in this branch and stays 0.
				if ( StartPixel <= 0 || StartPixel >= glf.PixelsPerOrbit )
					iStartPixel = 0;
				// This test uses the start that has already been clamped. For example, start 50
				// and stop 20 become start 50 and stop PixelsPerOrbit - 1.
				if ( StopPixel <= StartPixel || StopPixel >= glf.PixelsPerOrbit )
					iStopPixel = glf.PixelsPerOrbit - 1;

				// The channel count matches the length of every row array, since the wrapper sizes
				// each buffer by DetectorChannels.
				spc.NChannel = glf.DetectorChannels;

				// These are placeholders. If the pixel range is empty (possible only when
				// PixelsPerOrbit is 0 or less, which makes the stop -1), the loop never runs and
				// both times stay at the current local time.
				DateTime dtStart	= DateTime.Now;
				DateTime dtStop		= DateTime.Now;

				HMI.ProgressBar pb	= null;
				// A progress bar is only created for the per-pixel cases, so pb stays null for the
				// Fraunhofer cases.
				switch ( sdtType )
				{
					case SpectrumDataType.Spectrum :
					
						spc.Rows.Clear();
						pb = new HMI.ProgressBar();
						pb.Text			= "Importing data...";
						pb.Caption		= "GOME Level 1 import";
						// The progress range is the pixel range itself, so CurrentValue can be set
						// straight to the pixel index.
						pb.Minimum	= StartPixel;
						pb.Maximum = StopPixel;
					
						// The step must be positive or this loop never ends. The stop time is that
						// of the last pixel read, which the step may place before the stop pixel
						// and which may be the start pixel itself.
						for ( int i = StartPixel; i <= StopPixel; i += PixelStep )
						{
							// Cancelling returns null and discards the rows read so far. The
							// finally block still closes the native file.
							if ( pb.CancelPressed )
								return null;

							pb.CurrentValue = i;
							// The pixel must be selected before reading time or spectrum, because
							// the wrapper's properties refer to the native current pixel.
							glf.CurrentPixel = i;
							if ( i == StartPixel )
								dtStart = glf.UTCDateAndTime;
							// With start 0, stop 10 and step 3, the loop reads pixels 0, 3, 6 and
							// 9. At 9, 9 + 3 > 10, so the stop time is taken from pixel 9.
							if ( i + PixelStep > StopPixel )
								dtStop = glf.UTCDateAndTime;

							// Each pixel gets its own freshly allocated array, so the rows share
							// no storage.
							spc.Rows.Add( new MonitoredArrayDouble( glf.CurrentSpectrum ) );
						}
					
						// The wavelength grid is read once, for the pixel left current after the
						// loop (the last one read), and it is applied to every row.
						spc.Wavelength	= new MonitoredArrayDouble( glf.CurrentSpectrumWavelength );
						spc.Name		+= " Spectra";

						pb.Dispose();
					
						break;
						
					// Same walk as the Spectrum case, but the rows hold the per-pixel error values
					// read through CurrentSpectrumError.
					case SpectrumDataType.SpectrumError :

						spc.Rows.Clear();
						pb = new HMI.ProgressBar();
						pb.Text		= "Importing data...";
						pb.Caption	= "GOME Level 1 import";
						pb.Minimum	= StartPixel;
						pb.Maximum	= StopPixel;
					
						for ( int i = StartPixel; i <= StopPixel; i += PixelStep )
						{
							if ( pb.CancelPressed )
								return null;

							pb.CurrentValue = i;
							glf.CurrentPixel = i;
							if ( i == StartPixel )
								dtStart = glf.UTCDateAndTime;
							if ( i + PixelStep > StopPixel )
								dtStop = glf.UTCDateAndTime;

							spc.Rows.Add( new MonitoredArrayDouble( glf.CurrentSpectrumError ) );
						}
					
						spc.Wavelength	= new MonitoredArrayDouble( glf.CurrentSpectrumWavelength );
						spc.Name		+= " Spectra Error";

						pb.Dispose();
					
						break;
						
					// The Fraunhofer cases produce a single row and ignore the pixel range and
					// step. Start and stop time both come from whatever pixel is current right
					// after Open.
					case SpectrumDataType.Fraunhofer :

						spc.Rows.Clear();
						dtStop = dtStart = glf.UTCDateAndTime;
						spc.Rows.Add( new MonitoredArrayDouble( glf.FraunhoferSpectrum ) );
					
						spc.Wavelength	= new MonitoredArrayDouble( glf.FraunhoferSpectrumWavelength );
						spc.Name		+= " Fraunhofer";

						break;
					
					case SpectrumDataType.FraunhoferError :

						spc.Rows.Clear();
						dtStop = dtStart = glf.UTCDateAndTime;
						spc.Rows.Add( new MonitoredArrayDouble( glf.FraunhoferSpectrumError ) );

						spc.Wavelength	= new MonitoredArrayDouble( glf.FraunhoferSpectrumWavelength );
						spc.Name		+= " Fraunhofer Error";

						break;

					// This is reached only by an integer cast to SpectrumDataType outside its four
					// values. The finally block still runs.
					default :
						return null;		
				}

				// The times are stored only when one of the four cases completed normally.
				spc.StartDateAndTime  = dtStart;
				spc.StopDateAndTime = dtStop;
			}
			finally
			{
				// Closing here also covers an exception thrown by a native call partway through.
				// Close sets the handle to zero, so calling it again skips LV1Close.
				if ( glf != null )
					glf.Close();

				spc.ResumeEvents();
			}

			return spc;
		}

		/// <summary>Gets/sets band to be read. When set, sets <see cref="DefaultBand"/>
		/// to the given value..</summary>
		[ Description( "The frequency band imported" ) ]
		[ Category( "Level 1 Settings" ) ]
		public BandType Band
		{
			// The getter reports the instance value, which Deserialize never changes for the band.
			get { return btBand; }
			set 
			{
				btBand = value;
				// Writing the static as well makes this band the starting band of every
				// GOMELevel1File created afterwards.
				DefaultBand = value;
			}
		}

		/// <summary>Gets/sets start pixel. When set, sets <see cref="DefaultStartPixel"/>
		/// to the given value..</summary>
		[ Description( "The first pixel to be imported" ) ]
		[ Category( "Level 1 Settings" ) ]
		public int StartPixel
		{
			get { return iStartPixel; }
			set 
			{
				// Deserialize may later overwrite the instance field with a clamped value, but
				// this static keeps the value given here.
				iStartPixel = value;
				DefaultStartPixel = value;
			}
		}
		/// <summary>Gets/sets end pixel. When set, sets <see cref="DefaultStopPixel"/>
		/// to the given value..</summary>
		[ Description( "The last pixel to be imported" ) ]
		[ Category( "Level 1 Settings" ) ]
		public int StopPixel
		{
			get { return iStopPixel; }
			set 
			{
				iStopPixel = value;
				DefaultStopPixel = value;
			}
		}
		/// <summary>Gets/sets pixel step width. When set, sets <see cref="DefaultPixelStep"/>
		/// to the given value..</summary>
		[ Description( "The number of pixels skipped during each iteration step" ) ]
		[ Category( "Level 1 Settings" ) ]
		public int PixelStep
		{
			get { return iPixelStep; }
			set 
			{
				// No check is made here. The pixel loop in Deserialize only advances when the step
				// is positive.
				iPixelStep = value;
				DefaultPixelStep = value;
			}
		}
		/// <summary>Gets/sets data type. When set, sets <see cref="DefaultDataType"/>
		/// to the given value..</summary>
		[ Description( "The kind of data imported" ) ]
		[ Category( "Level 1 Settings" ) ]
		public SpectrumDataType DataType
		{
			get { return sdtType; }
			set 
			{
				sdtType = value;
				DefaultDataType = value;
			}
		}

		/// <summary>
		/// Wraps one native file handle. Each property forwards to DoasGome.dll with that handle,
		/// so Open must succeed before any property is read. After Close, the handle is zero and is
		/// still passed through. The finalizer calls Dispose and then Close, so a handle left open
		/// is released when the object is collected.
		/// </summary>
		internal class GOMELevel1Native
		{
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern IntPtr	LV1Open( string fileName, int bandNumber );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void	LV1Close( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern int		LV1GetBand( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void	LV1SetBand( IntPtr file, int bandNumber );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern string LV1GetBandName( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern string LV1GetFileVersion( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern int		LV1GetCurrentPixel( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void	LV1SetCurrentPixel( IntPtr file, int pixelNr );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern bool	LV1NextPixel( IntPtr file, int step );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern int		LV1GetUTCDate( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern int		LV1GetUTCTime( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern int		LV1GetPixelsPerOrbit( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern int		LV1GetDetectorChannels( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern int		LV1GetPMDPerPixel( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern int		LV1GetValuesPerPMD( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern double	LV1GetSatelliteHeight( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern double	LV1GetEarthRadius( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern double	LV1GetSolarZenithAngle( IntPtr file );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void LV1GetCoordinates( IntPtr file, [ In , Out ] double[] coords );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void LV1GetCurrentSpectrum( IntPtr file, [ In, Out ] double[] spectrum );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void LV1GetCurrentSpectrumError( IntPtr file, [ In, Out ] double[] spectrumError );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void LV1GetCurrentSpectrumWavelength( IntPtr file, [ In, Out ] double[] spectrumWavelength );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void LV1GetFraunhoferSpectrum( IntPtr file, [ In, Out ] double[] spectrum );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void LV1GetFraunhoferSpectrumError( IntPtr file, [ In, Out ] double[] spectrumError );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void LV1GetFraunhoferSpectrumWavelength( IntPtr file, [ In, Out ] double[] spectrumWavelength );
			[ DllImport( @"DoasGome.dll" ) ]
			protected static extern void LV1GetCurrentPMD( IntPtr file, [ In , Out ] double[] pmd );

			/// <summary>
			/// A zero handle means no file is open. Open sets the handle and Close resets it.
			/// </summary>
			private IntPtr handle = System.IntPtr.Zero;

			public GOMELevel1Native()
			{
			}
			~GOMELevel1Native()
			{
				Dispose();
			}
			public void Dispose()
			{
				Close();
			}

			public bool Open( string szFileName, BandType lv1Band )
			{
				// The band is passed as its enum ordinal, so BAND_3 is sent as 4.
				handle = LV1Open( szFileName, (int)lv1Band );
				if ( handle == System.IntPtr.Zero )
					return false;
				return true;
			}

			/// <summary>
			/// Close always returns true, whether or not a file was open.
			/// </summary>
			public bool Close()
			{
				if ( handle != System.IntPtr.Zero )
					LV1Close( handle );
				handle = System.IntPtr.Zero;
				return true;
			}

			public BandType Band
			{
				get
				{
					// This uses the same integer mapping as Open, turning the native band number
					// back into the enum.
					return (BandType)LV1GetBand( handle );
				}
				set
				{
					LV1SetBand( handle, (int)value );
				}
			}

			public string BandName
			{
				get
				{
					return LV1GetBandName( handle );
				}
			}

			public string FileVersion
			{
				get
				{
					return LV1GetFileVersion( handle );
				}
			}

			public int CurrentPixel
			{
				get
				{
					return LV1GetCurrentPixel( handle );
				}
				set
				{
					LV1SetCurrentPixel( handle, value );
				}
			}

			/// <summary>
			/// The one-argument overload steps by one. Deserialize does not use either overload; it
			/// sets CurrentPixel directly.
			/// </summary>
			public bool NextPixel()
			{
				return LV1NextPixel( handle, 1 );
			}
			public bool NextPixel( int step )
			{
				return LV1NextPixel( handle, step );
			}

			public DateTime UTCDateAndTime
			{
				get
				{
					// The values are widened to long before multiplying: 20,000 days already come
					// to about 1.7e16 ticks, far beyond the range of int.
					long lngDate = (long)LV1GetUTCDate( handle );
					long lngTime = (long)LV1GetUTCTime( handle );

					// The date counts days and the time counts milliseconds from 1950-01-01; a tick
					// is 100 ns, so 1 day = 864,000,000,000 ticks and 1 ms = 10,000 ticks. For
					// example, date 2 and time 1500 give 1950-01-03 00:00:01.5.
					DateTime dt = new DateTime( 1950, 1, 1 ).AddTicks( lngDate * 24 * 60 * 60 * 1000 * 1000 * 10 + lngTime * 1000 * 10 );

					return dt;
				}
			}

			public int PixelsPerOrbit
			{
				get
				{
					return LV1GetPixelsPerOrbit( handle );
				}
			}

			public int DetectorChannels
			{
				get
				{
					return LV1GetDetectorChannels( handle );
				}
			}

			public int PMDPerPixel
			{
				get
				{
					return LV1GetPMDPerPixel( handle );
				}
			}

			public int ValuesPerPMD
			{
				get
				{
					return LV1GetValuesPerPMD( handle );
				}
			}

			public double SatelliteHeight
			{
				get
				{
					return LV1GetSatelliteHeight( handle );
				}
			}

			public double EarthRadius
			{
				get
				{
					return LV1GetEarthRadius( handle );
				}
			}

			public double SolarZenithAngle
			{
				get
				{
					return LV1GetSolarZenithAngle( handle );
				}
			}

			public PointF[] Coordinates
			{
				get
				{
					// The native call fills 10 doubles that are read as 5 (x, y) pairs. Elements 0
					// and 1 become pts[0], and elements 8 and 9 become pts[4], each narrowed to
					// float.
					double[] coords = new double[10];

					LV1GetCoordinates( handle, coords );

					PointF[] pts = new PointF[5];
					for ( int i = 0; i < pts.Length; ++i )
						pts[i] = new PointF( (float)coords[i*2], (float)coords[i*2+1] );

					return pts;
				}
			}

			public double[] CurrentSpectrum
			{
				get
				{
					// DetectorChannels is itself a native call, made again for every array. The
					// buffer is marshalled In/Out so the native side fills it in place.
					double[]s = new double[DetectorChannels];
					LV1GetCurrentSpectrum( handle, s );

					return s;
				}
			}

			public double[] CurrentSpectrumError
			{
				get
				{
					double[] s = new double[DetectorChannels];
					LV1GetCurrentSpectrumError( handle, s );

					return s;
				}
			}

			public double[] CurrentSpectrumWavelength
			{
				get
				{
					double[] s = new double[DetectorChannels];
					LV1GetCurrentSpectrumWavelength( handle, s );

					return s;
				}
			}

			public double[] FraunhoferSpectrum
			{
				get
				{
					double[] s = new double[DetectorChannels];
					LV1GetFraunhoferSpectrum( handle, s );

					return s;
				}
			}

			public double[] FraunhoferSpectrumError
			{
				get
				{
					double[] s = new double[DetectorChannels];
					LV1GetFraunhoferSpectrumError( handle, s );

					return s;
				}
			}

			public double[] FraunhoferSpectrumWavelength
			{
				get
				{
					double[] s = new double[DetectorChannels];
					LV1GetFraunhoferSpectrumWavelength( handle, s );

					return s;
				}
			}

			public double[] PMD
			{
				get
				{
					// The native side fills a fixed three-element buffer, regardless of
					// PMDPerPixel or ValuesPerPMD.
					double[] pmd = new double[3];
					LV1GetCurrentPMD( handle, pmd );

					return pmd;
				}
			}

		};
	}
}
