using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Reflection;
using System.ComponentModel;
using DoasCore.IO;
using DoasCore.Math;
using DoasCore.Math.Fit;
using DoasCore.Utils;
using DoasCore.Licensing;
using System.IO;

namespace DoasCore.Spectra
{
  using Math = System.Math;

  /// <summary>
  /// The SpectrumClass is used for all spectral handlings.
  /// </summary>
  [Serializable()]
  [DefaultProperty("Name")]
  [LicenseProviderAttribute(typeof(LicenseKeyProvider))]
  public class Spectrum : ReferenceSpectrumFunction, ISpectrum, ISerializable, IDisposable, ICustomTypeDescriptor
  {
    #region Fields

    [NonSerialized]
    public static int iDefaultNChannels = 1024;
    [NonSerialized]
    private static int iSuspendDisposeEvent = 0;
    [NonSerialized]
    private static bool bLinkName2ObjectKey = true;
    [NonSerialized]
    private static MonitoredArrayDouble madDefaultCalib = null;
    [NonSerialized]
    private static bool serializeAllMembers = false;

    private SpectrumPropertyList splProp = new SpectrumPropertyList ();
    private MonitoredArray maData;
    private int iSelectedRow = -1;
    private MonitoredArrayDouble madSelectedRow;
    private MonitoredArrayDouble dmaWavelength;
    private MonitoredArrayDouble dmaCalibPolynomial;
    private bool bWavelengthValid;
    private MonitoredArray maFitRange = new MonitoredArray ();
    private Range rDefault = new Range ();
    private int iSuspendEvents;
    private ISpectraCollection scList;
    private bool bModified;
    private OverlayMode omOverlayMode;
    private MonitoredArray maOverlays = new MonitoredArray ();
    private MonitoredArray maMultiCharts = new MonitoredArray ();
    private PrepareFitMode pfmInternal = PrepareFitMode.Unprepared;
    private bool bDataModified;
    private bool bMarkerModified;
    private bool bPropertyModified;
    private bool bStatisticsModified;
    private bool bMulitChartModified;

    [NonSerialized]
    private License licAllowed;

    [NonSerialized]
    private bool bEnableMathMarker = true;

    [Browsable ( false )]
    public int iFitParam1;
    [Browsable ( false )]
    public int iFitParam2;
    [Browsable ( false )]
    public double fFitParam1;
    [Browsable ( false )]
    public double fFitParam2;
    [Browsable ( false )]
    public bool bFitParam1;
    [Browsable ( false )]
    public bool bFitParam2;
    [Browsable ( false )]
    public string szFitParam1 = "";
    [Browsable ( false )]
    public string szFitParam2 = "";
    #endregion

    #region Constructor

    /// <summary>
    /// Reads the default settings from the configuration.
    /// </summary>
    static Spectrum ()
    {
      // Defaults are read once per process. The property setters also write the values back to the
      // configuration.
      IConfiguration config = ConfigurationFactory.CreateConfiguration ( typeof ( Spectrum ).Assembly, true );
      config.Section = "Defaults";
      DefaultNChannels = config.GetInt32 ( "NumChannels", 1024 );
      LinkName2ObjectKey = config.GetBoolean ( "LinkName2ObjectKey", true );
    }

    /// <summary>
    /// The default constructor.
    /// 
    /// If bUseDefaultValues is true, the wavelength mapping (polynom coefficients) wall be set to the default values
    /// object )which are automatically stored if ones of them is changed) and the wavelength validation is also
    /// turned on.
    /// If bUseDefaultValues is false, the wavelength validation is turned off.
    /// </summary>
    public Spectrum ( bool bUseDefaultValues )
    {
      // The license object is released in Dispose.
      licAllowed = LicenseManager.Validate ( typeof (Spectrum ), this );

      // The default calibration is loaded once and shared by every instance created with
      // bUseDefaultValues. An absent configuration entry leaves it empty.
      if ( madDefaultCalib == null )
      {
        madDefaultCalib = new MonitoredArrayDouble ();
        IConfiguration config = ConfigurationFactory.CreateConfiguration ( typeof (Spectrum ).Assembly, true );
        config.Section = "Calibration";
        string[] astrCalib = config.GetStringArray ( "Spectrum", null );
        if ( astrCalib != null )
        {
          madDefaultCalib.FromStringArray ( astrCalib );
        }
      }

      maFitRange.MonitoredArrayDataChangedEvent += new MonitoredArrayDataChanged ( OnFitRangeChangedCallback );
      splProp.SpectrumPropertyListChangedEvent += new SpectrumPropertyListChanged ( OnPropertyChangedCallback );

      maData = new MonitoredArray ();
      maData.MonitoredArrayDataChangedEvent += new MonitoredArrayDataChanged ( maData_MonitoredArrayDataChangedEvent );
      maData.MonitoredArrayDataChangingEvent += new MonitoredArrayDataChanged ( maData_MonitoredArrayDataChangingEvent );

      // The public field can be set below 8 directly, bypassing the property check. It is raised
      // here to the minimum of 8 channels.
      if ( DefaultNChannels < 8 )
      {
        DefaultNChannels = 8;
      }
      rDefault.LimitHigh = DefaultNChannels - 1;
      rDefault.LimitLow = 0;

      maFitRange.SuspendEvents ();
      maFitRange.Add ( rDefault );
      maFitRange.ResumeEvents ();

      // default properties
      NumRows = 1;
      SelectedRowIndex = 0;
      Name = "";
      ObjectKey = "";
      FileName = "";
      Site = "";
      Device = "";
      Remark = "";
      LightSource = "";
      StartDateAndTime = System.DateTime.Now;
      StopDateAndTime = System.DateTime.Now;
      TemperatureAmbient = 0.0;
      MultiChannelCounter = 0;
      NumScans = 0;
      ExposureTime = 0.0;
      Longitude = 0.0;
      Latitude = 0.0;
      AzimuthAngle = 0.0;
      ElevationAngle = 0.0;
      Gain = 0.0;
      LightPath = 0.0;
      Pressure = 0.0;
      Author = "";
      ScanMax = 0.0;
      Properties[ "Max" ] = Convert.ToDouble ( 0 );
      Properties[ "Min" ] = Convert.ToDouble ( 0 );
      Properties[ "Average" ] = Convert.ToDouble ( 0 );
      Properties[ "Delta" ] = Convert.ToDouble ( 0 );
      Properties[ "DeltaRel" ] = Convert.ToDouble ( 0 );
      Properties[ "OpticalDensity" ] = Convert.ToDouble ( 0 );
      Properties[ "Variance" ] = Convert.ToDouble ( 0 );
      Properties[ "Deviation" ] = Convert.ToDouble ( 0 );
      Properties[ "Marker" ] = Convert.ToDouble ( DefaultNChannels / 2);
      Properties[ "MathLow" ] = Convert.ToInt32 ( 0 );
      Properties[ "MathHigh" ] = Convert.ToInt32 ( DefaultNChannels - 1 );
      Properties[ "FitLow" ] = Convert.ToInt32 ( 0 );
      Properties[ "FitHigh" ] = Convert.ToInt32 ( DefaultNChannels - 1 );
      Properties[ "MinChannel" ] = Convert.ToInt32 ( 0 );
      Properties[ "MaxChannel" ] = Convert.ToInt32 ( DefaultNChannels - 1 );
      Properties[ "OpticalDensityLeft" ] = Convert.ToInt32 ( -1 );
      Properties[ "OpticalDensityCenter" ] = Convert.ToInt32 ( -1 );
      Properties[ "OpticalDensityRight" ] = Convert.ToInt32 ( -1 );
      UserParam1 = "";
      UserParam2 = "";
      UserParam3 = "";
      UserParam4 = "";
      UserParam5 = "";
      UserParam6 = "";
      UserParam7 = "";
      UserParam8 = "";

      // Creates the rows and the wavelength array at the default size. CalibPolynomial is assigned
      // afterwards, because FillWavelength writes into that wavelength array.
      NChannel = DefaultNChannels;

      if ( bUseDefaultValues == true )
      {
        // With an empty default polynomial FillWavelength falls back to channel numbers and the
        // spectrum is marked uncalibrated.
        CalibPolynomial = new MonitoredArrayDouble (DefaultCalibPolynomial );
      }
      else
      {
        CalibPolynomial = new MonitoredArrayDouble ();
      }
    }

    /// <summary>
    /// The default constructor, the default wavelength mapping is used.
    /// </summary>
    public Spectrum ()
      : this( true )
    {
    }
    #endregion

    #region Serialization

    /// <summary>
    /// Constructor which initializes a new spectrum from serialized data.
    /// </summary>
    /// <param name="info">The serialization info for the class.</param>
    /// <param name="context">The serialization context for the class.</param>
    protected Spectrum ( SerializationInfo info, StreamingContext context )
    {
      // The field order matches GetObjectData. Event handlers and madSelectedRow are not part of
      // the stream. Intensity rebinds the selected row on first access.
      splProp = (SpectrumPropertyList)info.GetValue ( "PropertyList", typeof (SpectrumPropertyList ) );
      maData = (MonitoredArray)info.GetValue ( "Data", typeof (MonitoredArray ) );
      // SelectedRowIndex may be missing from a stream. GetInt32 then throws and the field keeps
      // its initializer value of -1.
      try
      {
        iSelectedRow = info.GetInt32 ( "SelectedRowIndex" );
      }
      catch
      {
      }
      dmaWavelength = (MonitoredArrayDouble)info.GetValue ( "Wavelength", typeof(MonitoredArrayDouble) );
      dmaCalibPolynomial = (MonitoredArrayDouble)info.GetValue ( "CalibrationPolynomial", typeof ( MonitoredArrayDouble ) );
      bWavelengthValid = info.GetBoolean ( "WavelengthValid" );
      maFitRange = ( MonitoredArray ) info.GetValue ( "FitRange", typeof ( MonitoredArray ) );
      rDefault = (Range)info.GetValue ( "DefaultFitRange", typeof ( Range ) );
      // The suspension depth is restored as it was at serialization time.
      iSuspendEvents = info.GetInt32 ( "SuspendEvents" );
      bModified = info.GetBoolean ( "Modified" );
      omOverlayMode = ( OverlayMode ) info.GetValue ( "OverlayMode", typeof ( OverlayMode ) );

      // Streams written while SerializeAllMembers was false contain no Overlays or MultiCharts.
      // The missing entries throw, and the empty arrays from the field initializers are kept.
      try
      {
        maOverlays = ( MonitoredArray ) info.GetValue ( "Overlays", typeof ( MonitoredArray ) );
      }
      catch
      {
      }

      try
      {
        maMultiCharts = ( MonitoredArray ) info.GetValue ( "MultiCharts", typeof ( MonitoredArray ) );
      }
      catch
      {
      }
    }
    #endregion


    #region ISerializable Member

    /// <summary>
    /// Serializes the spectrum.
    /// </summary>
    /// <param name="info">Return the serialization info.</param>
    /// <param name="context">The context for serializing.</param>
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData ( SerializationInfo info, StreamingContext context )
    {
      // SetType makes derived instances deserialize as a plain Spectrum.
      info.SetType ( typeof ( Spectrum ) );
      info.AddValue ( "PropertyList", splProp );
      info.AddValue ( "Data", maData );
      info.AddValue ( "SelectedRowIndex", iSelectedRow );
      info.AddValue ( "Wavelength", dmaWavelength );
      info.AddValue ( "CalibrationPolynomial", dmaCalibPolynomial );
      info.AddValue ( "WavelengthValid", bWavelengthValid );
      info.AddValue ( "FitRange", maFitRange );
      info.AddValue ( "DefaultFitRange", rDefault );
      info.AddValue ( "SuspendEvents", iSuspendEvents );
      info.AddValue ( "Modified", bModified );
      info.AddValue ( "OverlayMode", omOverlayMode );

      // Overlays and multi charts reference other spectra. They are written only when
      // SerializeAllMembers is set.
      if ( serializeAllMembers == true )
      {
        info.AddValue ( "Overlays", maOverlays );
        info.AddValue ( "MultiCharts", maMultiCharts );
      }
    }
    #endregion

    #region Destructor

    /// <summary>
    /// The destructor of the class.
    /// </summary>
    ~Spectrum ()
    {
      // The finalizer runs the same teardown as an explicit Dispose call.
      Dispose ();
    }
    #endregion

    #region Events

    /// <summary>
    /// This event is fired when the given spectral data
    /// have changed.
    /// </summary>
    public event SpectrumChangedEventHandler SpectrumDataChangedEvent;
    public event SpectrumPropertyChangedEventHandler SpectrumPropertyChangedEvent;
    public event SpectrumPropertyChangedEventHandler SpectrumStatisticsChangedEvent;
    public event SpectrumPropertyChangedEventHandler SpectrumMarkerChangedEvent;
    public event SpectrumChangedEventHandler SpectrumMultiChartChangedEvent;
    public event SpectrumChangedEventHandler SpectrumDisposingEvent;
    #endregion

    #region ISpectrum Member

    #region Properties


    /// <summary>
    /// The spectrum property list.
    /// </summary>
    [Browsable ( false )]
    public ISpectrumPropertyList Properties
    {
      get
      {
        return splProp;
      }
    }

    /// <summary>
    /// The name of the spectrum.
    /// </summary>
    [Category ( "Information" )]
    [Description ( "The name of the spectrum." )]
    public string Name
    {
      get
      {
        return Convert.ToString ( Properties[ "Name" ] );
      }
      set
      {
        // With linking on, assigning Name is routed through ObjectKey. The ObjectKey setter
        // assigns Name back, and that nested call stops because the value already matches.
        if ( bLinkName2ObjectKey == true )
        {
          if ( value != ObjectKey )
          {
            ObjectKey = value;
          }

          // If the property list did not accept the new key, Name is left unchanged so that name
          // and key stay equal.
          if ( value != ObjectKey )
          {
            return;
          }
        }
        if ( value != Name )
        {
          Properties[ "Name" ] = value;
        }
      }
    }

    /// <summary>
    /// The object key of the spectrum in the Spectral Document.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The access key within the spectra list." )]
    public string ObjectKey
    {
      get
      {
        return Convert.ToString ( Properties[ "ObjectKey" ] );
      }
      set
      {
        if ( value != ObjectKey )
        {
          Properties[ "ObjectKey" ] = value;
        }

        // check modification
        if ( ObjectKey != value )
        {
          return;
        }

        // Linking keeps Name equal to ObjectKey. The recursion ends because the nested Name setter
        // finds the key already set.
        if ( ( bLinkName2ObjectKey == true ) &&
          ( value != Name )
        )
        {
          Name = value;
        }

      }
    }

    /// <summary>
    /// The name of the aquisition site.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The name of the aquisition site." )]
    public string Site
    {
      get
      {
        return Convert.ToString ( Properties[ "Site" ] );
      }
      set
      {
        Properties[ "Site" ] = value;
      }
    }

    /// <summary>
    /// The device type used for aquisition.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The device type used for aquisition." )]
    public string Device
    {
      get
      {
        return Convert.ToString ( Properties[ "Device" ] );
      }
      set
      {
        Properties[ "Device" ] = value;
      }
    }

    /// <summary>
    /// Additional information.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "Additional information." )]
    public string Remark
    {
      get
      {
        return Convert.ToString ( Properties[ "Remark" ] );
      }
      set
      {
        Properties[ "Remark" ] = value;
      }
    }

    /// <summary>
    /// The light source type used for aquisition.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The light source type used for aquisition." )]
    public string LightSource
    {
      get
      {
        return Convert.ToString ( Properties[ "LightSource" ] );
      }
      set
      {
        Properties[ "LightSource" ] = value;
      }
    }

    /// <summary>
    /// The file name of the spectrum.
    /// </summary>
    [Category ( "Information" )]
    [Description ( "The fully qualified file path of the spectrum." )]
    public string FileName
    {
      get
      {
        return Convert.ToString ( Properties[ "FileName" ] );
      }
      set
      {
        if ( value != FileName )
        {
          Properties[ "FileName" ] = value;
        }
      }
    }

    /// <summary>
    /// The ambient temperature at aquisition time.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The ambient temperature at aquisition time." )]
    public double TemperatureAmbient
    {
      get
      {
        return Convert.ToDouble ( Properties[ "TemperatureAmbient" ] );
      }
      set
      {
        Properties[ "TemperatureAmbient" ] = value;
      }
    }

    /// <summary>
    /// The date and time the spectrum was scanned.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The start date and time of the spectrum's aquisition." )]
    [Browsable ( false )]
    public DateTime StartDateAndTime
    {
      get
      {
        // Fallback for property lists holding only the "StartDate" entry. The combined value is
        // rebuilt from it through the setter.
        if ( Properties[ "StartDateAndTime" ] == null )
        {
          StartDateAndTime = (DateTime)Properties[ "StartDate" ];
        }

        return Convert.ToDateTime ( Properties[ "StartDateAndTime" ] );
      }
      set
      {
        // The combined value, its date and time strings, the time zone offset and the scan
        // geometry are updated together. The resume then reports the changes in one flush.
        SuspendEvents ();
        Properties[ "StartDateAndTime" ] = value;
        Properties[ "StartDate" ] = value.ToShortDateString ();
        Properties[ "StartTime" ] = value.ToLongTimeString ();
        Properties [ "TimeZoneOffset" ] = TimeZone.CurrentTimeZone.GetUtcOffset ( value );
        // The scan geometry is rebuilt from the spectrum itself, so it follows changes to time and
        // position.
        UpdateScanGeometry ();
        ResumeEvents ();
      }
    }

    [Category ( "Information Details" )]
    [Description ( "The time zone offset of the start time." )]
    public TimeSpan TimeZoneOffset
    {
      get
      {
        // A missing offset is derived from the local time zone at the start time and stored.
        if ( Properties [ "TimeZoneOffset" ] == null)
        {
          Properties [ "TimeZoneOffset" ] = TimeZone.CurrentTimeZone.GetUtcOffset ( StartDateAndTime );
        }

        return (TimeSpan)Properties [ "TimeZoneOffset" ];
      }
      set
      {
        SuspendEvents ();
        Properties [ "TimeZoneOffset" ] = value;
        UpdateScanGeometry ();
        ResumeEvents ();
      }
    }
    /// <summary>
    /// The date the spectrum was scanned.
    /// </summary>
    [Category ( "Information" )]
    [Description ( "The start date of the spectrum's aquisition." )]
    public DateTime StartDate
    {
      get
      {
        return StartDateAndTime.Date;
      }
      set
      {
        // Changing the date keeps the time of day, and setting the time keeps the date.
        StartDateAndTime = value.Add ( StartTime );
      }
    }

    /// <summary>
    /// The time the spectrum was scanned.
    /// </summary>
    [Category ( "Information" )]
    [Description ( "The start time of the spectrum's aquisition." )]
    public TimeSpan StartTime
    {
      get
      {
        return StartDateAndTime.TimeOfDay;
      }
      set
      {
        StartDateAndTime = StartDate.Add ( value );
      }
    }

    /// <summary>
    /// The date and time the spectrum stop.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The stop date and time of the spectrum's aquisition." )]
    [Browsable ( false )]
    public DateTime StopDateAndTime
    {
      get
      {
        // Fallback for property lists holding only the "StopDate" entry. The combined value is
        // rebuilt from it through the setter.
        if ( Properties[ "StopDateAndTime" ] == null )
        {
          StopDateAndTime = (DateTime)Properties[ "StopDate" ];
        }

        return Convert.ToDateTime ( Properties[ "StopDateAndTime" ] );
      }
      set
      {
        SuspendEvents ();
        Properties[ "StopDateAndTime" ] = value;
        Properties[ "StopDate" ] = value.ToShortDateString ();
        Properties[ "StopTime" ] = value.ToLongTimeString ();
        ResumeEvents ();
      }
    }

    /// <summary>
    /// The date the spectrum was stopped.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The stop date of the spectrum's aquisition." )]
    [Browsable ( false )]
    public DateTime StopDate
    {
      get
      {
        return StopDateAndTime.Date;
      }
      set
      {
        StopDateAndTime = value.Add ( StopTime );
      }
    }

    /// <summary>
    /// The time the spectrum was stopped.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The stop time of the spectrum's aquisition." )]
    public TimeSpan StopTime
    {
      get
      {
        return StopDateAndTime.TimeOfDay;
      }
      set
      {
        StopDateAndTime = StopDate.Add ( value );
      }
    }

    /// <summary>
    /// The number of scans.
    /// </summary>
    [Category ( "Information" )]
    [Description ( "The number of scans." )]
    public int NumScans
    {
      get
      {
        return Convert.ToInt32 ( Properties[ "NumScans" ] );
      }
      set
      {
        Properties[ "NumScans" ] = value;
      }
    }

    /// <summary>
    /// The exposure time per scan.
    /// </summary>
    [Category ( "Information" )]
    [Description ( "The exposure time per scan." )]
    public double ExposureTime
    {
      get
      {
        return Convert.ToDouble ( Properties[ "ExposureTime" ] );
      }
      set
      {
        Properties[ "ExposureTime" ] = value;
      }
    }

    /// <summary>
    /// The longitude position of the aquisition site.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The longitude position of the aquisition site." )]
    public double Longitude
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Longitude" ] );
      }
      set
      {
        SuspendEvents ();
        Properties[ "Longitude" ] = value;
        UpdateScanGeometry ();
        ResumeEvents ();
      }
    }

    /// <summary>
    /// The latitude position of the aquisition site.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The latitude position of the aquisition site." )]
    public double Latitude
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Latitude" ] );
      }
      set
      {
        SuspendEvents ();
        Properties[ "Latitude" ] = value;
        UpdateScanGeometry ();
        ResumeEvents ();
      }
    }

    /// <summary>
    /// The altitude of the aquisition site.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The altitude of the aquisition site." )]
    public double Altitude
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Altitude" ] );
      }
      set
      {
        Properties[ "Altitude" ] = value;
      }
    }

    /// <summary>
    /// The azimuth angle of the aquicition geomoetry.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The azimuth angle of the aquisition site." )]
    public double AzimuthAngle
    {
      get
      {
        return Convert.ToDouble ( Properties[ "AzimuthAngle" ] );
      }
      set
      {
        Properties[ "AzimuthAngle" ] = value;
      }
    }

    /// <summary>
    /// The elevation angle of the aquisition geometry.
    /// </summary>
    [Category ( "Information" )]
    [Description ( "The elevation angle of the aquisition site." )]
    public double ElevationAngle
    {
      get
      {
        return Convert.ToDouble ( Properties[ "ElevationAngle" ] );
      }
      set
      {
        Properties[ "ElevationAngle" ] = value;
      }
    }

    /// <summary>
    /// The gain of the spectrometer.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The gain used during aquisition." )]
    public double Gain
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Gain" ] );
      }
      set
      {
        Properties[ "Gain" ] = value;
      }
    }

    /// <summary>
    /// The light path of the aquisition geometry.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The light path length." )]
    public double LightPath
    {
      get
      {
        return Convert.ToDouble ( Properties[ "LightPath" ] );
      }
      set
      {
        Properties[ "LightPath" ] = value;
      }
    }

    /// <summary>
    /// The ambient pressure during aquisition.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The pressure at aquisition time." )]
    public double Pressure
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Pressure" ] );
      }
      set
      {
        Properties[ "Pressure" ] = value;
      }
    }

    /// <summary>
    /// A counter for the multi channel scan number.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "A counter for the current multi channel scan number." )]
    public int MultiChannelCounter
    {
      get
      {
        return Convert.ToInt32 ( Properties[ "MultiChannelCounter" ] );
      }
      set
      {
        Properties[ "MultiChannelCounter" ] = value;
      }
    }

    /// <summary>
    /// The name of the author.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The author of the spectrum." )]
    public string Author
    {
      get
      {
        return Convert.ToString ( Properties[ "Author" ] );
      }
      set
      {
        Properties[ "Author" ] = value;
      }
    }

    /// <summary>
    /// The maximum directly after aquisition.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The spectrum's maximum directly after aquisition." )]
    public double ScanMax
    {
      get
      {
        return Convert.ToDouble ( Properties[ "ScanMax" ] );
      }
      set
      {
        Properties[ "ScanMax" ] = value;
      }
    }

    /// <summary>
    /// The maximum value of the spectrum.
    /// </summary>
    [Category ( "Statistics" )]
    [Description ( "The maximum of the spectrum within the current math limits." )]
    public double Max
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Max" ] );
      }
    }

    /// <summary>
    /// The minimum value of the spectrum.
    /// </summary>
    [Category ( "Statistics" )]
    [Description ( "The minimum of the spectrum within the current math limits." )]
    public double Min
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Min" ] );
      }
    }

    /// <summary>
    /// The average value of the spectrum.
    /// </summary>
    [Category ( "Statistics" )]
    [Description ( "The average of the spectrum within the current math limits." )]
    public double Average
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Average" ] );
      }
    }

    /// <summary>
    /// The delta value of the spectrum.
    /// </summary>
    [Category ( "Statistics" )]
    [Description ( "The delta of the spectrum within the current math limits." )]
    public double Delta
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Delta" ] );
      }
    }

    /// <summary>
    /// The relative delta value of the spectrum.
    /// </summary>
    [Category ( "Statistics" )]
    [Description ( "The relative delta of the spectrum within the current math limits." )]
    public double DeltaRel
    {
      get
      {
        return Convert.ToDouble ( Properties[ "DeltaRel" ] );
      }
    }

    /// <summary>
    /// The optical density of the spectrum.
    /// </summary>
    [Category ( "Statistics Details" )]
    [Description ( "The optical density of the spectrum within the current optical density limits." )]
    public double OpticalDensity
    {
      get
      {
        return Convert.ToDouble ( Properties[ "OpticalDensity" ] );
      }
    }

    /// <summary>
    /// The variance of the spectrum.
    /// </summary>
    [Category ( "Statistics Details" )]
    [Description ( "The variance of the spectrum within the current math limits." )]
    public double Variance
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Variance" ] );
      }
    }

    /// <summary>
    /// The deviation of the spectrum.
    /// </summary>
    [Category ( "Statistics Details" )]
    [Description ( "The standard deviation of the spectrum within the current math limits." )]
    public double Deviation
    {
      get
      {
        return Convert.ToDouble ( Properties[ "Deviation" ] );
      }
    }

    /// <summary>
    /// The flags of a MFC spectrum file.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The bit flags field of the MFC format." )]
    public uint Flags
    {
      get
      {
        return Convert.ToUInt32 ( Properties[ "Flags" ] );
      }
      set
      {
        Properties[ "Flags" ] = value;
      }
    }


    private int ValidateMarker ( int iMarker )
    {
      // Clamps a marker into 0..NChannel - 1. Example with 1024 channels: -5 becomes 0 and 2000
      // becomes 1023. With no channels the result is 0.
      iMarker = Math.Min ( iMarker, NChannel - 1 );
      iMarker = Math.Max ( iMarker, 0 );
      return iMarker;
    }


    private double ValidateMarker ( double fMarker )
    {
      // Clamps a fractional marker into 0..NChannel - 1, for example 1030.5 becomes 1023.0 with
      // 1024 channels.
      fMarker = Math.Min ( fMarker, NChannel - 1 );
      fMarker = Math.Max ( fMarker, 0.0 );
      return fMarker;
    }




    /// <summary>
    /// General purpose marker.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "General purpose marker." )]
    public double Marker
    {
      get
      {
        return ValidateMarker ( Convert.ToDouble ( Properties[ "Marker" ] ) );
      }
      set
      {
        Properties[ "Marker" ] = ValidateMarker ( value );
        FireMarkerChanged ( "Marker" );
      }
    }

    /// <summary>
    /// Lower zoom limit.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "Lower zoom limit." )]
    public int MinChannel
    {
      get
      {
        return ValidateMarker ( Convert.ToInt32 ( Properties[ "MinChannel" ] ) );
      }
      set
      {
        Properties[ "MinChannel" ] = ValidateMarker ( value );
        UpdateAllStatistics ();
        FireMarkerChanged ( "MinChannel" );
      }
    }

    /// <summary>
    /// Upper zoom limit.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "Upper zoom limit." )]
    public int MaxChannel
    {
      get
      {
        return ValidateMarker ( Convert.ToInt32 ( Properties[ "MaxChannel" ] ) );
      }
      set
      {
        Properties[ "MaxChannel" ] = ValidateMarker ( value );
        UpdateAllStatistics ();
        FireMarkerChanged ( "MaxChannel" );
      }
    }

    /// <summary>
    /// Lower limit for math opterations.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "Lower limit for math operations." )]
    public int MathLow
    {
      get
      {
        // Disabled math markers span the whole spectrum without overwriting the stored limits.
        // Re-enabling restores them.
        if ( bEnableMathMarker == false )
        {
          return 0;
        }
        return ValidateMarker ( Convert.ToInt32 ( Properties[ "MathLow" ] ) );
      }
      set
      {
        Properties[ "MathLow" ] = ValidateMarker ( value );
        UpdateAllStatistics ();
        FireMarkerChanged ( "MathLow" );
      }
    }

    /// <summary>
    /// Upper limit for math opterations.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "Upper limit for math operations." )]
    public int MathHigh
    {
      get
      {
        // Disabled math markers span the whole spectrum without overwriting the stored limits.
        // Re-enabling restores them.
        if ( bEnableMathMarker == false )
        {
          return NChannel - 1;
        }

        return ValidateMarker ( Convert.ToInt32 ( Properties[ "MathHigh" ] ) );
      }
      set
      {
        Properties[ "MathHigh" ] = ValidateMarker ( value );
        UpdateAllStatistics ();
        FireMarkerChanged ( "MathHigh" );
      }
    }

    /// <summary>
    /// Sepcifies if the     math markers are enabled. 
    /// </summary>
    [Category ( "Marker (Advanced)" )]
    [Description ( "Enable or disable the math marker settings." )]
    public bool EnableMathMarker
    {
      get
      {
        return bEnableMathMarker;
      }
      set
      {
        if ( bEnableMathMarker != value )
        {
          bEnableMathMarker = value;
          UpdateAllStatistics ();
          FireMarkerChanged ( "MathHigh" );
        }
      }
    }

    /// <summary>
    /// Lower limit of the first fit range.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "Lower limit of the first fit range." )]
    public int FitLow
    {
      get
      {
        return ValidateMarker ( Convert.ToInt32 ( Properties[ "FitLow" ] ) );
      }
      set
      {
        Properties[ "FitLow" ] = ValidateMarker ( value );

        // The first fit range and the FitLow property are kept equal. The range object is edited
        // in place rather than replaced.
        Range r = (Range)FitRanges[ 0 ];
        r.LimitLow = ValidateMarker ( value );
        FireMarkerChanged ( "FitLow" );
      }
    }

    /// <summary>
    /// Upper limit of the first fit range.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "Upper limit of the first fit range." )]
    public int FitHigh
    {
      get
      {
        return ValidateMarker ( Convert.ToInt32 ( Properties[ "FitHigh" ] ) );
      }
      set
      {
        Properties[ "FitHigh" ] = ValidateMarker ( value );

        Range r = (Range)FitRanges[ 0 ];
        r.LimitHigh = ValidateMarker ( value );
        FireMarkerChanged ( "FitHigh" );
      }
    }

    /// <summary>
    /// A collection of fit range objects.
    /// </summary>
    [Browsable ( false )]
    public IMonitoredArray FitRanges
    {
      get
      {
        return maFitRange;
      }

      set
      {
        // Null is ignored. Each range is copied, so later edits to the source ranges do not reach
        // this spectrum.
        if ( value != null )
        {
          SuspendEvents ();
          maFitRange.Clear ();
          foreach ( Range r in value )
          {
            maFitRange.Add ( new Range ( r ) );
          }
          ResumeEvents ();
          // Called once with index -1 so the copied ranges are validated and range 0 is mirrored
          // into FitLow and FitHigh.
          OnFitRangeChangedCallback ( maFitRange, -1 );
        }
      }
    }

    /// <summary>
    /// Lower limit of an absorption structure.
    /// </summary>
    [Category ( "Marker (Advanced)" )]
    [Description ( "Lower limit of an absorption structure." )]
    public int OpticalDensityLeft
    {
      get
      {
        return ValidateMarker ( Convert.ToInt32 ( Properties[ "OpticalDensityLeft" ] ) );
      }
      set
      {
        // -1 is stored unclamped as the off value for the optical density calculation. Any other
        // value is clamped into the channel range.
        if ( value != -1 )
        {
          Properties[ "OpticalDensityLeft" ] = ValidateMarker ( value );
        }
        else
        {
          Properties [ "OpticalDensityLeft" ] = value;
        }
        UpdateOpticalDensity ();
        FireMarkerChanged ( "OpticalDensityLeft" );
      }
    }

    /// <summary>
    /// Center of an absorption structure.
    /// </summary>
    [Category ( "Marker (Advanced)" )]
    [Description ( "Center of an absorption structure." )]
    public int OpticalDensityCenter
    {
      get
      {
        return ValidateMarker ( Convert.ToInt32 ( Properties[ "OpticalDensityCenter" ] ) );
      }
      set
      {
        // -1 is stored unclamped as the off value for the optical density calculation. Any other
        // value is clamped into the channel range.
        if ( value != -1 )
        {
          Properties[ "OpticalDensityCenter" ] = ValidateMarker ( value );
        }
        else
        {
          Properties[ "OpticalDensityCenter" ] = value;
        }
        UpdateOpticalDensity ();
        FireMarkerChanged ( "OpticalDensityCenter" );
      }
    }

    /// <summary>
    /// Upper limit of an absorption structure.
    /// </summary>
    [Category ( "Marker (Advanced)" )]
    [Description ( "Upper limit of an absorption structure." )]
    public int OpticalDensityRight
    {
      get
      {
        return ValidateMarker ( Convert.ToInt32 ( Properties[ "OpticalDensityRight" ] ) );
      }
      set
      {
        // -1 is stored unclamped as the off value for the optical density calculation. Any other
        // value is clamped into the channel range.
        if ( value != -1 )
        {
          Properties[ "OpticalDensityRight" ] = ValidateMarker ( value );
        }
        else
        {
          Properties[ "OpticalDensityRight" ] = value;
        }
        UpdateOpticalDensity ();
        FireMarkerChanged ( "OpticalDensityRight" );
      }
    }

    /// <summary>
    /// Get or set the Index of the visible row in a 2-dimensional spectrum.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The index of the currently selected row." )]
    public int SelectedRowIndex
    {
      get
      {
        return iSelectedRow;
      }
      set
      {
        // Out-of-range indices are ignored. The reference comparison also rebinds a row that was
        // replaced at the same index.
        if ( value >= 0 && value < maData.Count )
        {
          if ( ( iSelectedRow != value ) ||
            ( madSelectedRow != maData[ value ] ) )
          {

            iSelectedRow = value;
            madSelectedRow = (MonitoredArrayDouble)maData[ value ];
            FireDataChanged ();
          }
        }
      }
    }
    /// <summary>
    /// Get or set the number of rows in a 2-dimensional spectrum.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The number of rows in a 2-dimensional spectrum." )]
    public int NumRows
    {
      get
      {
        return maData.Count;
      }
      set
      {
        // Zero or negative counts are ignored. Every row is recreated with the current channel
        // count, so existing data is discarded.
        if ( value > 0 )
        {
          SuspendEvents ();

          int iNumChannel = NChannel;
          maData.Clear ();
          for ( int i1 = 0; i1 < value; i1++ )
          {
            MonitoredArrayDouble madSpecRow = new MonitoredArrayDouble ( iNumChannel );
            maData.Add ( madSpecRow );
          }

          // Resetting to -1 forces SelectedRowIndex to rebind, because index 0 may already be
          // stored while its row object was just replaced.
          iSelectedRow = -1;
          SelectedRowIndex = 0;
          ResumeEvents ();
          bModified = true;
          FireDataChanged ();
        }
      }
    }

    /// <summary>
    /// Access an array of spectral data.
    /// The index is the line number and corresponds to the PropertyCollection index.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The list of rows within a 2-dimensional spectrum." )]
    public IMonitoredArray Rows
    {
      get
      {
        return maData;
      }
    }

    /// <summary>
    /// Access an array of spectral data.
    /// The index is the line number and corresponds to the PropertyCollection index.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The spectral data of the currently selected spectrum." )]
    public IMonitoredArrayDouble Intensity
    {
      get
      {
        // madSelectedRow is not serialized, so after deserialization or a row reset it is rebound
        // here on first access. An out-of-range index falls back to row 0.
        if ( madSelectedRow == null )
        {
          if ( ( iSelectedRow < 0 ) ||
               ( iSelectedRow >= NumRows )
             )
          {
            SelectedRowIndex = 0;
          }
          else
          {
            SelectedRowIndex = iSelectedRow;
          }
        }
        
        return madSelectedRow;
      }
      set
      {
        SuspendEvents ();
        int iNumChannel = NChannel;
        // The assignment replaces the row object inside maData as well as the cached reference, so
        // both always point at the same array.
        maData[ iSelectedRow ] = madSelectedRow = (MonitoredArrayDouble)value;
        ResumeEvents ();
        FireDataChanged ();
        // If the new row has a different length, markers are reset and the zoom is widened to the
        // whole new range, because the old limits may point past the end.
        if ( iNumChannel != NChannel )
        {
          SuspendEvents ();
          ResetAllMarkers ();
          MaxChannel = NChannel - 1;
          MinChannel = 0;
          ResumeEvents ();
          FireMarkerChanged ( null );
        }
      }
    }
    /// <summary>
    /// Acess an array of wavelength values. The array
    /// of wavelength values describes the wavelength of
    /// each channel in analogy to the signal values.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The wavelength mapping of the spectrum." )]
    public IMonitoredArrayDouble Wavelength
    {
      get
      {
        // The wavelength array can be longer than the data, for example after a shorter row was
        // assigned. A truncated copy is returned then, so callers always get exactly NChannel
        // values.
        if ( dmaWavelength.Count > NChannel )
        {
          return new MonitoredArrayDouble ( dmaWavelength.GetRange ( 0, NChannel ) );
        }
        else if ( dmaWavelength.Count < NChannel )
        {
          // With too few wavelengths a fresh vector filled by Wedge ( 0, 1 ) is returned, the same
          // call used for channel-based fitting. Edits to that vector never reach dmaWavelength.
          Vector v = new Vector ( NChannel );
          v.Wedge ( 0, 1 );
          return new MonitoredArrayDouble ( v );
        }
        return dmaWavelength;
      }
      set
      {
        SuspendEvents ();
        IMonitoredArrayDouble specData = Intensity;
        // Assigning wavelengths may shrink the channel count. Example: 1024 intensity values with
        // 1000 wavelengths set NChannel to 1000.
        if ( specData == null )
        {
          NChannel = value.Count;
        }
        else if ( value.Count != specData.Count )
        {
          NChannel = Math.Min( value.Count, specData.Count );
        }
        if ( dmaWavelength != null )
        {
          // The handler is detached from the old array so that later edits to it no longer mark
          // this spectrum as changed.
          dmaWavelength.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( OnWavelengthChangedCallback );
        }
        dmaWavelength = (MonitoredArrayDouble)value;
        dmaWavelength.MonitoredArrayDataChangedEvent += new MonitoredArrayDataChanged ( OnWavelengthChangedCallback );
        // Directly assigned wavelengths count as valid even without a calibration polynomial.
        bWavelengthValid = true;
        ResumeEvents ();
        FireDataChanged ();
      }
    }

    /// <summary>
    /// True if the Wavelength data is valid.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "True if the wavelength data is valid." )]
    public bool IsWavelengthValid
    {
      get
      {
        return bWavelengthValid;
      }
      set
      {
        if ( bWavelengthValid != value )
        {
          // Invalidating clears the polynomial, so FillWavelength falls back to channel numbers
          // and returns false. Setting true only raises the flag and leaves the wavelengths
          // unchanged.
          if ( value == false )
          {
            dmaCalibPolynomial.Clear ();
            bWavelengthValid = FillWavelength ();
            FireDataChanged ();
          }
          else
          {
            bWavelengthValid = value;
          }
        }
      }
    }

    /// <summary>
    /// Acess the number of channels of the spectrum.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The number of channels within the spectrum." )]
    public int NChannel
    {
      get
      {
        IMonitoredArrayDouble specData = Intensity;
        if ( specData != null )
        {
          return specData.Count;
        }
        else
        {
          return 0;
        }
      }
      set
      {
        // Changing the channel count replaces every row with a new array of the requested size.
        // The rows are written one by one through SelectedRowIndex, because the Intensity setter
        // only writes the selected row. The previous selection is restored afterwards.
        bool bSetMarker = false;
        SuspendEvents ();
        IMonitoredArrayDouble specData = Intensity;
        if ( ( specData == null ) ||
          ( specData.Count != value )
        )
        {
          int iSelectRowOld = iSelectedRow;
          for ( int irow = 0; irow < NumRows; irow++ )
          {
            SelectedRowIndex = irow;
            Intensity = new MonitoredArrayDouble ( value );
          }
          SelectedRowIndex = iSelectRowOld;

          bSetMarker = true;
        }

        // The wavelength array is rebuilt whenever its length no longer matches. The handler is
        // moved from the old array to the new one before the mapping is recalculated from the
        // polynomial.
        if ( ( dmaWavelength == null ) ||
          ( dmaWavelength.Count != value )
        )
        {
          if ( dmaWavelength != null )
          {
            dmaWavelength.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( OnWavelengthChangedCallback );
          }
          dmaWavelength = new MonitoredArrayDouble ( value );
          dmaWavelength.MonitoredArrayDataChangedEvent += new MonitoredArrayDataChanged ( OnWavelengthChangedCallback );
          bWavelengthValid = FillWavelength ();
        }

        // Markers are reset only when the row length changed, because old marker positions may lie
        // beyond the new last channel.
        if ( bSetMarker == true )
        {
          ResetAllMarkers ();
        }

        ResumeEvents ();
      }
    }

    /// <summary>
    /// Acess the calibration order.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The order of the calibration polynomial." )]
    [Browsable ( false )]
    public int CalibPolynomialOrder
    {
      get
      {
        if ( dmaCalibPolynomial == null )
        {
          return -1;
        }
        else
        {
          return dmaCalibPolynomial.Count - 1;
        }
      }
      set
      {
        SuspendEvents ();
        // Changing the order replaces the polynomial with a new array of order + 1 coefficients.
        // An unchanged order keeps the existing coefficients.
        if ( ( dmaCalibPolynomial == null ) ||
            ( dmaCalibPolynomial.Count != value + 1 )
          )
        {
          CalibPolynomial = new MonitoredArrayDouble ( value + 1 );
        }
        ResumeEvents ();
        FireDataChanged ();
      }
    }

    /// <summary>
    /// Get or set the wavelength calibration polynomial.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The calibration polynomial." )]
    public IMonitoredArrayDouble CalibPolynomial
    {
      get
      {
        return dmaCalibPolynomial;
      }
      set
      {
        SuspendEvents ();
        // The handler follows the array, so edits to the coefficients recompute the wavelengths
        // through OnCalibPolynomialChangedCallback. The assignment itself recomputes them at once.
        if ( dmaCalibPolynomial != null )
        {
          dmaCalibPolynomial.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( OnCalibPolynomialChangedCallback );
        }
        dmaCalibPolynomial = (MonitoredArrayDouble)value;
        dmaCalibPolynomial.MonitoredArrayDataChangedEvent += new MonitoredArrayDataChanged ( OnCalibPolynomialChangedCallback ); ;

        bWavelengthValid = FillWavelength ();
        ResumeEvents ();
        FireDataChanged ();
      }
    }

    /// <summary>
    /// Clone the spectrum object.
    /// </summary>
    /// <returns>The cloned object.</returns>
    public ISpectrum Clone ()
    {
      // MemberwiseClone is shallow: the clone shares the data arrays, property list, fit ranges
      // and event handlers with this spectrum, so its finalizer must not tear them down.
      ISpectrum _clone = (ISpectrum) MemberwiseClone ();
      GC.SuppressFinalize ( _clone );

      return _clone;
    }

    /// <summary>
    /// Copy a spectra object.
    /// </summary>
    /// <param name="specCopy">The destination spectrum.</param>
    /// <returns>A reference to the copy.</returns>
    public ISpectrum Copy ( ISpectrum specCopy )
    {
      return Copy ( specCopy, SpectrumCopyMode.AllData );
    }

    /// <summary>
    /// Copy a spectra object.
    /// </summary>
    /// <param name="specCopy">The destination spectrum.</param>
    /// <param name="scmMode">The copy mode.</param>
    /// <returns>A reference to the copy.</returns>
    public ISpectrum Copy ( ISpectrum specCopy, SpectrumCopyMode scmMode )
    {
      if ( specCopy == this )
      {
        return this;
      }

      // The destination must be a Spectrum. Any other ISpectrum makes this cast throw
      // InvalidCastException.
      Spectrum _copy = (Spectrum)specCopy;
      _copy.SuspendEvents ();

      if ( ( scmMode & SpectrumCopyMode.SpectralData ) == SpectrumCopyMode.SpectralData )
      {
        // copy the spectral raw data and the wavelengths
        _copy.NChannel = NChannel;

        // The destination's CalibPolynomial and Wavelength setters recompute or raise the valid
        // flag. The source flag is captured here and reapplied to both spectra afterwards.
        bool bOldValidFlag = this.IsWavelengthValid;
        if ( ( scmMode & SpectrumCopyMode.SpectralDataOneDimensional ) == SpectrumCopyMode.SpectralDataOneDimensional )
        {
          // One-dimensional mode copies only the currently selected row.
          _copy.NumRows = 1; // sets the SelectedRow on 0
          _copy.Intensity = new MonitoredArrayDouble ( Intensity );
          _copy.SelectedRowIndex = 0;
        }
        else
        {
          _copy.NumRows = NumRows; // sets the SelectedRow on 0
          // Rows are written through SelectedRowIndex because the Intensity setter writes the
          // selected row. The source selection is then mirrored.
          for ( int irow = 0; irow < NumRows; irow++ )
          {
            _copy.SelectedRowIndex = irow;
            _copy.Intensity = new MonitoredArrayDouble ( (MonitoredArrayDouble) Rows[ irow ] );
          }
          _copy.SelectedRowIndex = SelectedRowIndex;
        }

        if ( CalibPolynomial != null )
        {
          _copy.CalibPolynomial = new MonitoredArrayDouble ( CalibPolynomial );
        }
        _copy.Wavelength = new MonitoredArrayDouble ( Wavelength );
        _copy.IsWavelengthValid = bOldValidFlag;
        this.IsWavelengthValid = bOldValidFlag;
      }

      if ( ( scmMode & SpectrumCopyMode.PropertiesData ) == SpectrumCopyMode.PropertiesData )
      {
        // The handler is moved to the new fit range array, so later range edits still reach the
        // destination's callback.
        _copy.maFitRange.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( _copy.OnFitRangeChangedCallback );
        _copy.maFitRange = new MonitoredArray ( FitRanges );
        _copy.maFitRange.MonitoredArrayDataChangedEvent += new MonitoredArrayDataChanged ( _copy.OnFitRangeChangedCallback );

        foreach ( DictionaryEntry de in this.Properties )
        {
          // With PropertiesDataPreserveName the destination keeps its own ObjectKey. Every other
          // property is taken from the source.
          if ( ( ( scmMode & SpectrumCopyMode.PropertiesDataPreserveName ) != SpectrumCopyMode.PropertiesDataPreserveName ) ||
                 ( ( string ) de.Key != "ObjectKey" )
               )
          {
            _copy.Properties[ de.Key ] = de.Value;
          }
        }

        if ( LinkName2ObjectKey == true )
        {
          // Written directly into the property list, bypassing the Name setter, so Name matches
          // the destination's key without triggering the key update.
          _copy.Properties[ "Name" ] = _copy.Properties [ "ObjectKey" ];
        }

        // Fit parameter defaults, values, errors and matrices are copied from the source.
        _copy.LinearParameterVector.FullParameterDefault = LinearParameterVector.FullParameterDefault;
        _copy.LinearParameterVector.FullParameter = LinearParameterVector.FullParameter;
        _copy.LinearParameterVector.FullParameterError = LinearParameterVector.FullParameterError;
        _copy.LinearParameterVector.FullParameterCorrelMatrix = LinearParameterVector.FullParameterCorrelMatrix;
        _copy.LinearParameterVector.FullParameterCovarMatrix = LinearParameterVector.FullParameterCovarMatrix;
        _copy.NonlinearParameterVector.FullParameterDefault = NonlinearParameterVector.FullParameterDefault;
        _copy.NonlinearParameterVector.FullParameter = NonlinearParameterVector.FullParameter;
        _copy.NonlinearParameterVector.FullParameterError = NonlinearParameterVector.FullParameterError;
        _copy.NonlinearParameterVector.FullParameterCorrelMatrix = NonlinearParameterVector.FullParameterCorrelMatrix;
        _copy.NonlinearParameterVector.FullParameterCorrelMatrix = NonlinearParameterVector.FullParameterCorrelMatrix;
        _copy.NonlinearParameterVector.FullParameterCovarMatrix = NonlinearParameterVector.FullParameterCovarMatrix;

        // This setter fires its events only when the value actually changes.
        _copy.EnableMathMarker = EnableMathMarker;
      }

      _copy.ResumeEvents ();
      
      return _copy;
    }

    /// <summary>
    /// Copy a spectra object and create a new one or cast the result.
    /// </summary>
    /// <returns>A reference to the copy.</returns>
    public ISpectrum CreateCopy ()
    {
      // The new spectrum starts with the default channel count and calibration before receiving
      // all data and properties.
      Spectrum specNew = (Spectrum) Copy ( new Spectrum () );

      return specNew;
    }

    /// <summary>
    /// Split a 2 dimensional spectrum into a number of 1-dimensional spectra.
    /// </summary>
    /// <returns>One spectrum per row.</returns>
    public ISpectrum[] Split ()
    {
      ISpectrum[] aspecResult = new ISpectrum[ NumRows ];

      for ( int i1 = 0; i1 < NumRows; i1 ++)
      {
        aspecResult[i1] = new Spectrum ();

        Spectrum specCopy = (Spectrum) aspecResult[i1];
        specCopy.SuspendEvents ();

        // The wavelength valid flag is captured and reapplied for the same reason as in Copy.
        bool bOldValidFlag = this.IsWavelengthValid;

        specCopy.NumRows = 1; // sets the SelectedRow on 0
        specCopy.SelectedRowIndex = 0;
        // Each result holds a copy of one row. The rows are not shared with this spectrum.
        specCopy.Intensity = new MonitoredArrayDouble ((MonitoredArrayDouble)Rows[i1]);

        specCopy.Wavelength = new MonitoredArrayDouble ( Wavelength );
        if ( CalibPolynomial != null )
        {
          specCopy.CalibPolynomial = new MonitoredArrayDouble ( CalibPolynomial );
        }
        specCopy.IsWavelengthValid = bOldValidFlag;
        this.IsWavelengthValid = bOldValidFlag;

        specCopy.maFitRange.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( specCopy.OnFitRangeChangedCallback );
        specCopy.maFitRange = new MonitoredArray ( FitRanges );
        specCopy.maFitRange.MonitoredArrayDataChangedEvent += new MonitoredArrayDataChanged ( specCopy.OnFitRangeChangedCallback );

        foreach ( DictionaryEntry de in this.Properties )
        {
          // ObjectKey is skipped so the split spectra keep the keys assigned at construction.
          if ( (string)de.Key != "ObjectKey")
          {
            specCopy.Properties[ de.Key ] = de.Value;
          }
        }

        specCopy.ResumeEvents ();

      }

      return aspecResult;
    }

    /// <summary>
    /// Add a fit range for multiple L-S fits.
    /// </summary>
    /// <param name="iLimitLow">Lower range.</param>
    /// <param name="iLimitHigh">Upper range.</param>
    /// <returns>True in case of success.</returns>
    public bool AddFitRange ( int iLimitLow, int iLimitHigh )
    {
      // Both limits must be valid channels with low strictly below high. With 1024 channels, (0,
      // 1023) is added while (5, 5) and (10, 1024) are rejected.
      if ( ( iLimitLow < 0 ) || ( iLimitLow >= NChannel ) )
      {
        return false;
      }

      if ( ( iLimitHigh < 0 ) || ( iLimitHigh >= NChannel ) )
      {
        return false;
      }

      if ( iLimitLow >= iLimitHigh )
      {
        return false;
      }

      Range rNew = new Range ( iLimitLow, iLimitHigh );

      maFitRange.Add ( rNew );

      return true;
    }

    /// <summary>
    /// Remove a specific fit range.
    /// </summary>
    /// <param name="iLimitLow">Lower range.</param>
    /// <param name="iLimitHigh">Upper range.</param>
    /// <returns>True in case of success.</returns>
    public bool RemoveFitRange ( int iLimitLow, int iLimitHigh )
    {
      foreach ( Range r in maFitRange )
      {
        // Only the first exact match is removed. The default range is never removed, so entry 0
        // keeps existing.
        if ( ( r.LimitLow == iLimitLow ) &&
          ( r.LimitHigh == iLimitHigh ) &&
          ( r != rDefault )
        )
        {
          maFitRange.Remove ( r );
          // Returning straight after Remove ends the enumeration, so it never continues over the
          // changed collection.
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Remove all additional fit ranges.
    /// </summary>
    /// <returns>True in case of success.</returns>
    public bool RemoveAllAdditionalFitRanges ()
    {
      // The default range is put back as the only entry, because FitLow and FitHigh always refer
      // to entry 0.
      maFitRange.Clear ();
      maFitRange.Add ( rDefault );

      return true;
    }

    /// <summary>
    /// Temporarly suspends the firing of events.
    /// Useful to avoid boring spirals.
    /// </summary>
    public void SuspendEvents ()
    {
      iSuspendEvents++;
    }

    /// <summary>
    /// Resumes the firing of events.
    /// </summary>
    public void ResumeEvents ()
    {
      // Suspension is a nesting counter, so every SuspendEvents needs exactly one ResumeEvents.
      // Only the outermost resume fires anything. The counter is clamped at zero, so a surplus
      // resume does not leave it negative.
      iSuspendEvents--;

      // fire all events at last
      if ( iSuspendEvents <= 0 )
      {
        iSuspendEvents = 0;

        // Events deferred while suspended are flushed in a fixed order: marker, property, multi
        // chart, statistics, data. Each one fires only if its pending flag was set while
        // suspended.
        if ( bMarkerModified == true )
        {
          FireMarkerChanged ( null );
        }
        if ( bPropertyModified == true )
        {
          FirePropertyChanged ( null );
        }
        if ( bMulitChartModified == true )
        {
          FireMultiChartChanged ();
        }
        if ( bStatisticsModified == true )
        {
          FireStatisticsChanged ( null );
        }
        if ( bDataModified == true )
        {
          FireDataChanged ();
        }
      }
    }

    /// <summary>
    /// Reset the handling of the event flag.
    /// </summary>
    public void ResetEventHandling ()
    {
      // Forces the counter to zero and flushes every pending event, whatever the nesting depth
      // was.
      iSuspendEvents = 0;
      ResumeEvents ();
    }


    /// <summary>
    /// Refresh the spectrum by recalculating statistics values.
    /// </summary>
    public void Refresh ()
    {
      UpdateAllStatistics ();
      UpdateOpticalDensity ();
    }

    /// <summary>
    /// Preparation of the spectrum for a subsequential fit.
    /// </summary>
    /// <param name="pfmMode">Spectrum data preparation mode.</param>
    public bool PrepareFit ( PrepareFitMode pfmMode )
    {
      // reset all current parameter states
      LinearParameterVector.UnfixAllParameters ();
      // Fixes, links, limits and parameter values are reset on every call, even when the method
      // returns early below.
      LinearParameterVector.UnlinkAllParameters ();
      LinearParameterVector.ClearAllParameterLimits ();
      ResetLinearParameter ();

      NonlinearParameterVector.UnfixAllParameters ();
      NonlinearParameterVector.UnlinkAllParameters ();
      NonlinearParameterVector.ClearAllParameterLimits ();
      ResetNonlinearParameter ();

      // The prepared data is reused when the same mode was already prepared. The cache is cleared
      // by FireDataChanged and by fit range changes. Unprepared needs no data and always succeeds.
      if ( pfmMode == pfmInternal || pfmMode == PrepareFitMode.Unprepared )
      {
        return true;
      }

      // Wavelength-based preparation needs a valid calibration. Requesting both axis modes at once
      // is rejected.
      if ( ( ( pfmMode & PrepareFitMode.WavelengthBasedPrepared ) != 0 ) && 
        ( IsWavelengthValid == false ) )
      {
        return false;
      }

      if ( ( ( pfmMode & PrepareFitMode.WavelengthBasedPrepared ) != 0 ) &&
        ( ( pfmMode & PrepareFitMode.ChannelBasedPrepared ) != 0 ) )
      {
        return false;
      }

      IMonitoredArrayDouble specData = Intensity;

      Vector sigVec = specData.ToVector ();
      DOASVector specVec = new DOASVector ( sigVec );

      if ( ( pfmMode & PrepareFitMode.LogarithmSpectrum ) != 0 )
      {
        specVec.Log ();
      }

      Vector wavVec;
      // Only the axis bits decide the x axis. A mode with neither axis bit set falls to the
      // default case and fails.
      switch ( pfmMode & ( PrepareFitMode.ChannelBasedPrepared | PrepareFitMode.WavelengthBasedPrepared ) )
      {
        case PrepareFitMode.ChannelBasedPrepared:
          wavVec = new Vector ( Intensity.Count );
          wavVec.Wedge ( 0, 1 ); // process channels
          break;

        case PrepareFitMode.WavelengthBasedPrepared:
          wavVec = Wavelength.ToVector (); // process wavelengths
          break;

        default:
          return false;
      }

      if ( ( pfmMode & PrepareFitMode.NormalizeData ) != 0 )
      {
        Normalize = true; // normalize the data
      }
      else
      {
        Normalize = false;
      }

      SetData ( wavVec, specVec );

      if ( FitRanges.Count > 0 )
      {
        StatisticVector svFitRange = new StatisticVector ();

        foreach ( object oRange in FitRanges )
        {
          Range r = (Range)oRange;
          // Each range is clamped into the x vector and high is kept at or above low. Example with
          // 1024 channels: a range -5..2000 becomes 0..1023.
          int iLimitLow = r.LimitLow;
          iLimitLow = Math.Max ( 0, iLimitLow );
          iLimitLow = Math.Min ( wavVec.Size - 1, iLimitLow );
          int iLimitHigh = r.LimitHigh;
          iLimitHigh = Math.Max ( iLimitLow, iLimitHigh );
          iLimitHigh = Math.Min ( wavVec.Size - 1, iLimitHigh );
          // The x values of all ranges are gathered and sorted into one vector. Ranges 5..8 and
          // 10..20 contribute the x values at channels 5-8 and 10-20 in ascending order. FitRange
          // therefore holds axis values (wavelengths or channel numbers), not channel indices.
          svFitRange.Append ( wavVec.SubVector ( iLimitLow, iLimitHigh - iLimitLow + 1 ) );
        }

        svFitRange.Sort ();

        FitRange = svFitRange;
      }

      // The mode is remembered only after a complete preparation, so every failed call above
      // leaves the cache as it was.
      pfmInternal = pfmMode;

      return true;
    }

    /// <summary>
    /// Add an spectrum overlay.
    /// </summary>
    /// <param name="specOverlay">Spectrum to be added.</param>
    public void AddOverlay ( ISpectrum specOverlay )
    {
      // A spectrum never overlays itself, which would subscribe it to its own data events.
      // Duplicates are ignored, so each handler is attached once.
      if ( specOverlay == this )
      {
        return;
      }

      if ( maOverlays.Contains ( specOverlay ) == false )
      {
        maOverlays.Add ( specOverlay );

        specOverlay.SpectrumDataChangedEvent += new SpectrumChangedEventHandler ( OnOverlayDataChangedCallback );
        specOverlay.SpectrumDisposingEvent += new SpectrumChangedEventHandler ( OnOverlayDisposing );
      }

      FireDataChanged ();
    }

    /// <summary>
    /// Remove an spectrum overlay.
    /// </summary>
    /// <param name="specOverlay">Spectrum to be removed.</param>
    public void RemoveOverlay ( ISpectrum specOverlay )
    {
      if ( maOverlays.Contains ( specOverlay ) == true )
      {
        maOverlays.Remove ( specOverlay );

        specOverlay.SpectrumDataChangedEvent -= new SpectrumChangedEventHandler ( OnOverlayDataChangedCallback );
        specOverlay.SpectrumDisposingEvent -= new SpectrumChangedEventHandler ( OnOverlayDisposing );
      }

      FireDataChanged ();
    }

    /// <summary>
    /// Remove all spectrum overlays.
    /// </summary>
    public void RemoveAllOverlays ()
    {
      // Every handler is detached before the list is cleared, so removed spectra no longer call
      // back into this one.
      foreach ( ISpectrum specRemove in maOverlays )
      {
        specRemove.SpectrumDataChangedEvent -= new SpectrumChangedEventHandler ( OnOverlayDataChangedCallback );
        specRemove.SpectrumDisposingEvent -= new SpectrumChangedEventHandler ( OnOverlayDisposing );
      }
      maOverlays.Clear ();

      FireDataChanged ();
    }

    /// <summary>
    /// A collection of overlays.
    /// </summary>
    [Browsable ( false )]
    public IMonitoredArray Overlays
    {
      get
      {
        return maOverlays;
      }
    }

    /// <summary>
    /// Add a spectrum multi chart.
    /// </summary>
    /// <param name="specOverlay">Spectrum to be added.</param>
    public void AddMultiChart ( ISpectrum specOverlay )
    {
      // A spectrum never joins its own multi charts. Duplicates are ignored, so each handler is
      // attached once.
      if ( specOverlay == this )
      {
        return;
      }

      if ( maMultiCharts.Contains ( specOverlay ) == false )
      {
        maMultiCharts.Add ( specOverlay );

        specOverlay.SpectrumDataChangedEvent += new SpectrumChangedEventHandler ( OnMultiChartDataChangedCallback );
        specOverlay.SpectrumDisposingEvent += new SpectrumChangedEventHandler ( OnMultiChartDisposing );
      }

      FireMultiChartChanged ();
    }

    /// <summary>
    /// Remove a spectrum multi chart.
    /// </summary>
    /// <param name="specOverlay">Spectrum to be removed.</param>
    public void RemoveMultiChart ( ISpectrum specOverlay )
    {
      if ( maMultiCharts.Contains ( specOverlay ) == true )
      {
        maMultiCharts.Remove ( specOverlay );

        specOverlay.SpectrumDataChangedEvent -= new SpectrumChangedEventHandler ( OnMultiChartDataChangedCallback );
        specOverlay.SpectrumDisposingEvent -= new SpectrumChangedEventHandler ( OnMultiChartDisposing );
      }

      FireMultiChartChanged ();
    }

    /// <summary>
    /// Remove all spectrum multi charts.
    /// </summary>
    public void RemoveAllMultiCharts ()
    {
      // Every handler is detached before the list is cleared, so removed spectra no longer call
      // back into this one.
      foreach ( ISpectrum specRemove in maMultiCharts )
      {
        specRemove.SpectrumDataChangedEvent -= new SpectrumChangedEventHandler ( OnMultiChartDataChangedCallback );
        specRemove.SpectrumDisposingEvent -= new SpectrumChangedEventHandler ( OnMultiChartDisposing );
      }
      maMultiCharts.Clear ();

      FireMultiChartChanged ();
    }

    /// <summary>
    /// A collection of multi charts.
    /// </summary>
    [Browsable ( false )]
    public IMonitoredArray MultiCharts
    {
      get
      {
        return maMultiCharts;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Fill the wavelength mapping with values according to the polynom 
    /// coefficients in dmaCalibPolynomial.
    /// </summary>
    private bool FillWavelength ()
    {
      // Array events stay suspended while every channel is written, so listeners see one change
      // instead of one per channel. Both return paths resume them. The return value becomes
      // bWavelengthValid: true only when a non-empty polynomial produced the mapping.
      dmaWavelength.SuspendEvents ();
      if ( dmaCalibPolynomial != null )
      {
        if ( dmaCalibPolynomial.Count > 0 )
        {
          // calculate the mapping on base of the calibration
          // polynom function
          for ( int li3 = 0; li3 < NChannel; li3++ )
          {
            // Horner evaluation of the calibration polynomial, with coefficient i applying to
            // channel^i. It starts from the highest coefficient and multiplies by the channel once
            // per lower coefficient. For coefficients [300.0, 0.1, 0.0001] and channel 10: w =
            // 0.0001, then 0.0001 * 10 + 0.1 = 0.101, then 0.101 * 10 + 300.0 = 301.01.
            int ici5 = dmaCalibPolynomial.Count - 1;
            double w = dmaCalibPolynomial[ici5 --];
            for ( ; ici5 >= 0; ici5 -- )
            {
              w = w * li3 + dmaCalibPolynomial[ ici5 ];
            }
            dmaWavelength[ li3 ] = w;
          }
          dmaWavelength.ResumeEvents ();
          return true;
        }
      }

      // calculate the mapping in case that there is
      // no calibration polynom, equation: wav = channel;
      for ( int li3 = 0; li3 < NChannel; li3++ )
      {
        dmaWavelength[ li3 ] = li3;
      }
      dmaWavelength.ResumeEvents ();
      return false;
    }


    /// <summary>
    /// Reset all marker to some standard values.
    /// </summary>
    public void ResetAllMarkers ()
    {
      int iNumChannel = NChannel;
      // The default margin is 5 % of the channels, rounded. Example with 1024 channels: margin
      // round(51.2) = 51, so fit and optical density limits are 51..972 and Marker and center sit
      // at 512.
      int iMargin = (int)Math.Round ( iNumChannel * 0.05 );

      SuspendEvents ();
      Properties[ "Marker" ] = Convert.ToInt32 ( iNumChannel / 2 );
      Properties[ "MathLow" ] = Convert.ToInt32 ( 0 );
      Properties[ "MathHigh" ] = Convert.ToInt32 ( iNumChannel - 1 );
      Properties[ "FitLow" ] = Convert.ToInt32 ( iMargin );
      Properties[ "FitHigh" ] = Convert.ToInt32 ( iNumChannel - 1 - iMargin );
      // The default fit range object is adjusted in place, so entry 0 of FitRanges follows the new
      // FitLow and FitHigh.
      rDefault.LimitLow = iMargin;
      rDefault.LimitHigh = iNumChannel - 1 - iMargin;
      Properties[ "MinChannel" ] = Convert.ToInt32 ( 0 );
      Properties[ "MaxChannel" ] = Convert.ToInt32 ( iNumChannel - 1 );
      Properties[ "OpticalDensityLeft" ] = Convert.ToInt32 ( iMargin );
      Properties[ "OpticalDensityCenter" ] = Convert.ToInt32 ( iNumChannel / 2 );
      Properties[ "OpticalDensityRight" ] = Convert.ToInt32 ( iNumChannel - 1 - iMargin );
      ResumeEvents ();
    }

    /// <summary>
    /// Updates the statistics values.
    /// </summary>
    private void UpdateAllStatistics ()
    {
      if ( NChannel <= 0 )
      {
        return;
      }

      // The counter is raised directly rather than through SuspendEvents, and later lowered
      // directly rather than through ResumeEvents. The statistics writes below then raise no
      // events. Lowering it also skips the deferred-event flush, which could call FireDataChanged
      // and re-enter this method.
      iSuspendEvents++;

      int iMin = 0, iMax = 0;
      iMin = MinChannel;
      iMax = MaxChannel;
      // Statistics cover the overlap of the zoom window and the math limits. Example with 1024
      // channels: zoom 100..900 and math 200..1023 give channels 200..900, which is 701 samples.
      iMin = Math.Max ( iMin, MathLow );
      iMax = Math.Min ( iMax, MathHigh );

      double dMax = 0.0, dMin = 0.0,
        dAvr = 0.0, dVar = 0.0;


      dAvr = 0.0;
      dMin = Intensity[ iMin ];
      dMax = Intensity[ iMin ];
      for ( int i2 = iMin; i2 <= iMax; i2 ++ )
      {
        dAvr += Intensity[ i2 ];

        if ( Intensity[ i2 ] < dMin )
        {
          dMin = Intensity[ i2 ];
        }

        if ( Intensity[ i2 ] > dMax )
        {
          dMax = Intensity[ i2 ];
        }
      }

      dAvr /= ( iMax - iMin + 1 );

      Properties[ "Min" ] = dMin;
      Properties[ "Max" ] = dMax;
      Properties[ "Average" ] = dAvr;
      Properties[ "Delta" ] = Math.Abs ( dMax - dMin );

      // DeltaRel is forced to zero for a zero average so the division cannot produce infinity or
      // NaN.
      if ( Average != 0.0 )
      {
        Properties[ "DeltaRel" ] = Delta / Average;
      }
      else
      {
        Properties[ "DeltaRel" ] = Convert.ToDouble ( 0 );
      }

      // calc. the variance and the standard deviation
      dVar = 0.0;
      for ( int i2 = iMin; i2 <= iMax; i2 ++ )
      {
        double d1 = Intensity[ i2 ] - dAvr;
        dVar += d1 * d1;
      }
      // Population variance, dividing by the sample count rather than count - 1. Deviation is its
      // square root.
      dVar /= ( iMax - iMin + 1 );
      Properties[ "Variance" ] = dVar;
      Properties[ "Deviation" ] = Math.Sqrt ( dVar );

      iSuspendEvents--;
      FireStatisticsChanged ( null );
    }

    /// <summary>
    /// Updates the optical density value.
    /// </summary>
    private void UpdateOpticalDensity ()
    {
      // At least three channels are needed to place distinct left, center and right points.
      if ( NChannel < 3 )
      {
        return;
      }

      iSuspendEvents++;

      int iLeft = Convert.ToInt32 ( Properties[ "OpticalDensityLeft" ] );

      int iCenter = Convert.ToInt32 ( Properties[ "OpticalDensityCenter" ] );

      int iRight = Convert.ToInt32 ( Properties[ "OpticalDensityRight" ] );

      // Any negative marker, including the -1 that the setters store unclamped, switches the
      // calculation off and reports zero.
      if ( ( iLeft < 0 ) || ( iCenter < 0 ) || ( iRight < 0 ) )
      {
        Properties[ "OpticalDensity" ] = Convert.ToDouble ( 0 );
        iSuspendEvents--;
        FireStatisticsChanged ( null );
        return;
      }

      // The markers must be strictly ordered left < center < right. Otherwise the baseline cannot
      // be interpolated and zero is reported.
      if ( ( iLeft >= iCenter ) ||
        ( iCenter >= iRight )
      )
      {
        Properties[ "OpticalDensity" ] = Convert.ToDouble ( 0 );
        iSuspendEvents--;
        FireStatisticsChanged ( null );
        return;
      }

      iLeft = Math.Max ( 0, iLeft );
      iLeft = Math.Min ( iLeft, NChannel - 1 );

      iRight = Math.Max ( 0, iRight );
      iRight = Math.Min ( iRight, NChannel - 1 );

      iCenter = Math.Max ( 0, iCenter );
      iCenter = Math.Min ( iCenter, NChannel - 1 );

      // calc the straight line from left to right
      double dStraight = Intensity[ iLeft ] +
        ( iCenter - iLeft ) * ( Intensity[ iRight ] - Intensity[ iLeft ] ) /
        ( iRight - iLeft );

      double dZeroValue = Intensity[ iCenter ];

      // A negative baseline or a non-positive center value would give a meaningless or infinite
      // ratio, so zero is reported instead.
      if ( ( dStraight < 0.0 ) ||
         ( dZeroValue <= 0.0 )
      )
      {
        Properties[ "OpticalDensity" ] = Convert.ToDouble ( 0 );
        iSuspendEvents--;
        FireStatisticsChanged ( null );
        return;
      }

      // calc the optical density
      Properties[ "OpticalDensity" ] = dStraight / dZeroValue;
      iSuspendEvents--;
      FireStatisticsChanged ( null );
    }

    /// <summary>
    /// Fire the modification event of the data.
    /// </summary>
    private void FireDataChanged ()
    {
      // The pending flag is set first, so a change made while suspended is replayed by
      // ResumeEvents. Any data change also clears the prepared-fit state, so the next PrepareFit
      // rebuilds the fit data.
      bDataModified = true;

      pfmInternal = PrepareFitMode.Unprepared;
      if ( iSuspendEvents <= 0 )
      {
        UpdateAllStatistics ();
        UpdateOpticalDensity ();

        if ( SpectrumDataChangedEvent != null )
        {
          SpectrumDataChangedEvent ( this );
          // The pending flag is cleared only when a handler actually ran. Without subscribers the
          // flag stays set and ResumeEvents fires again later.
          bDataModified = false;
        }
      }
    }

    /// <summary>
    /// Fire the modification event of the multi charts.
    /// </summary>
    private void FireMultiChartChanged ()
    {
      bMulitChartModified = true;
      // Same deferral rule as FireDataChanged: the flag records the change, and it is cleared only
      // once subscribers have been notified.
      if ( iSuspendEvents <= 0 && SpectrumMultiChartChangedEvent != null )
      {
        SpectrumMultiChartChangedEvent ( this );
        bMulitChartModified = false;
      }
    }


    /// <summary>
    /// Fire the modification event of the properties.
    /// </summary>
    /// <param name="objPropertyKey">Specify which property was modified.</param>
    private void FirePropertyChanged ( object objPropertyKey )
    {
      bPropertyModified = true;
      // Same deferral rule as FireDataChanged: the flag records the change, and it is cleared only
      // once subscribers have been notified.
      if ( iSuspendEvents <= 0 && SpectrumPropertyChangedEvent != null )
      {
        SpectrumPropertyChangedEvent ( this, objPropertyKey );
        bPropertyModified = false;
      }
    }

    /// <summary>
    /// Fire the modification event of the statistics.
    /// </summary>
    /// <param name="objPropertyKey">Specify which property was modified.</param>
    private void FireStatisticsChanged ( object objPropertyKey )
    {
      bStatisticsModified = true;
      // Same deferral rule as FireDataChanged: the flag records the change, and it is cleared only
      // once subscribers have been notified.
      if ( iSuspendEvents <= 0 && SpectrumStatisticsChangedEvent != null )
      {
        SpectrumStatisticsChangedEvent ( this, objPropertyKey );
        bStatisticsModified = false;
      }
    }

    /// <summary>
    /// Fire the modification event of the markers.
    /// </summary>
    /// <param name="objPropertyKey">Specify which property was modified.</param>
    private void FireMarkerChanged ( object objPropertyKey )
    {
      bMarkerModified = true;
      // Same deferral rule as FireDataChanged: the flag records the change, and it is cleared only
      // once subscribers have been notified.
      if ( iSuspendEvents <= 0 && SpectrumMarkerChangedEvent != null )
      {
        SpectrumMarkerChangedEvent ( this, objPropertyKey );
        bMarkerModified = false;
      }
    }



    /// <summary>
    /// Monitored array callback, called if the signal data has changed.
    /// </summary>
    /// <param name="maSender">The sender of the event.</param>
    /// <param name="iIndex">The sender's array index of the modification.</param>
    public void OnDataChangedCallback ( IMonitoredArray maSender, int iIndex )
    {
      Modified = true;
      FireDataChanged ();
    }

    /// <summary>
    /// Monitored array callback, called if the wavelength data has changed.
    /// </summary>
    /// <param name="maSender">The sender of the event.</param>
    /// <param name="iIndex">The sender's array index of the modification.</param>
    public void OnWavelengthChangedCallback ( IMonitoredArray maSender, int iIndex )
    {
      Modified = true;
      // Any edit to the wavelength array marks the calibration as valid.
      bWavelengthValid = true;
      FireDataChanged ();
    }

    /// <summary>
    /// Monitored array callback, called if the calibration polynomial has changed.
    /// </summary>
    /// <param name="maSender">The sender of the event.</param>
    /// <param name="iIndex">The sender's array index of the modification.</param>
    public void OnCalibPolynomialChangedCallback ( IMonitoredArray maSender, int iIndex )
    {
      Modified = true;
      // An edit to the coefficients recomputes every wavelength. An empty polynomial marks the
      // spectrum uncalibrated.
      bWavelengthValid = FillWavelength ();
      FireDataChanged ();
    }

    /// <summary>
    /// Monitored array callback, called if the fit ranges array has changed.
    /// </summary>
    /// <param name="maSender">The sender of the event.</param>
    /// <param name="iIndex">The sender's array index of the modification.</param>
    public void OnFitRangeChangedCallback ( IMonitoredArray maSender, int iIndex )
    {
      Modified = true;
      pfmInternal = PrepareFitMode.Unprepared; // take care of the prepare fit state
      
      // Every range is clamped into the channel range and given high > low. Example: a range
      // 50..40 becomes 50..51.
      foreach ( Range r in FitRanges )
      {
        r.LimitLow = ValidateMarker ( r.LimitLow );
        r.LimitHigh = ValidateMarker ( r.LimitHigh );
        if ( r.LimitHigh <= r.LimitLow )
        {
          r.LimitHigh = r.LimitLow + 1;
        }
      }
      if ( FitRanges.Count > 0 )
      {
        SuspendEvents ();

        // Entry 0 is mirrored into the FitLow and FitHigh properties so the marker display follows
        // the first range.
        Range r = (Range)FitRanges[ 0 ];
        Properties[ "FitLow" ] = r.LimitLow;
        Properties[ "FitHigh" ] = r.LimitHigh;

        ResumeEvents ();
      }

      FireMarkerChanged ( "FitRange" );
    }

    /// <summary>
    /// Monitored array callback, called if property list has changed.
    /// </summary>
    /// <param name="splSender">The sender of the event.</param>
    /// <param name="objKey">The key of the modified property.</param>
    public void OnPropertyChangedCallback ( ISpectrumPropertyList splSender, object objKey )
    {
      Modified = true;
      FirePropertyChanged ( objKey );
    }

    #endregion

    #endregion

    /// <summary>
    /// Callback on modifications of overlay spectra.
    /// </summary>
    /// <param name="specSender">The sender of the event.</param>
    public void OnOverlayDataChangedCallback ( ISpectrum specSender )
    {
      // When the sender also shows this spectrum, its change is not passed on. This stops two
      // spectra that overlay each other from notifying each other endlessly.
      if ( ( specSender.Overlays.Contains ( this ) == true ) ||
        ( specSender.MultiCharts.Contains ( this ) == true )
      )
      {
        return;
      }
      FireDataChanged ();
    }

    /// <summary>
    /// Callback on modifications of multi chart spectra.
    /// </summary>
    /// <param name="specSender">The sender of the event.</param>
    public void OnMultiChartDataChangedCallback ( ISpectrum specSender )
    {
      // Same guard as for overlays, so mutually linked multi charts do not notify each other
      // endlessly.
      if ( ( specSender.Overlays.Contains ( this ) == true ) ||
        ( specSender.MultiCharts.Contains ( this ) == true )
        )
      {
        return;
      }
      FireDataChanged ();
    }

    /// <summary>
    /// Disposing the spectrum.
    /// </summary>
    private void FireDisposingEvent ()
    {
      // The disposing event is suppressed while this spectrum's events are suspended or dispose
      // events are suspended globally.
      if ( ( iSuspendEvents <= 0 ) &&
        ( iSuspendDisposeEvent <= 0 ) &&
        ( SpectrumDisposingEvent != null )
      )
      {
        SpectrumDisposingEvent ( this );
      }
    }

    private void UpdateScanGeometry ()
    {
      ScanGeometry = new ScanGeometry ( this );
    }


    /// <summary>
    /// Callback on spectrum disposing events. The spectrum will be deleted
    /// from the overlay list.
    /// </summary>
    /// <param name="specData">The sender of the event.</param>
    public void OnOverlayDisposing ( ISpectrum specData )
    {
      RemoveOverlay ( specData );
    }

    /// <summary>
    /// Callback on spectrum disposing events. The spectrum will be deleted
    /// from the multi chart list.
    /// </summary>
    /// <param name="specData">The sender of the event.</param>
    public void OnMultiChartDisposing ( ISpectrum specData )
    {
      RemoveMultiChart ( specData );
    }

    /// <summary>
    /// Specifies the spectra collection this spectrum is in.
    /// </summary>
    [Browsable ( false )]
    public ISpectraCollection SpectraCollection
    {
      get
      {
        return scList;
      }
      set
      {
        scList = value;
      }
    }

    /// <summary>
    /// Signalizes that this spectrum was modified.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "True if the spectrum was modified since the last save." )]
    public bool Modified
    {
      get
      {
        return bModified;
      }
      set
      {
        bModified = value;
      }
    }

    /// <summary>
    /// Saves the spectrum to a file.
    /// </summary>
    public void Save ()
    {
      // Save requires FileName and leaves Modified unchanged. Only SaveAs clears it.
      if ( FileName == null || FileName.Length <= 0 )
      {
        throw new IOException ( "No file name given." );
      }

      SpectrumFile specFile = new SpectrumFile ();
      specFile.SaveAs ( this, FileName );
    }

    /// <summary>
    /// Saves the spectrum to a file an change the spectrum accordingly.
    /// </summary>
    /// <param name="szFileName">The new file name.</param>
    public void SaveAs ( string szFileName )
    {
      SpectrumFile specFile = new SpectrumFile ();
      
      try
      {
        specFile.SaveAs ( this, szFileName );
      }
      catch ( Exception )
      {
        throw;
      }

      Modified = false;
    }

    /// <summary>
    /// Opens a spectrum file and copies the data into this spectrum.
    /// </summary>
    /// <param name="szFileName">The file name.</param>
    public void Open ( string szFileName )
    {
      SpectrumFile specFile = new SpectrumFile ();

      ISpectrum specResult = specFile.Open ( szFileName );

      if ( specResult != null )
      {
        // Copies spectral data and properties from the file while keeping this spectrum's
        // ObjectKey.
        specResult.Copy ( this, SpectrumCopyMode.SpectralData | SpectrumCopyMode.PropertiesDataPreserveName );
      }
    }

    /// <summary>
    /// Specifies the behaviour of the overlay mode. 
    /// </summary>
    [Category ( "View" )]
    [Description ( "Set the overlay drawing mode." )]
    public OverlayMode OverlayMode
    {
      get
      {
        return omOverlayMode;
      }
      set
      {
        omOverlayMode = value;
        FireDataChanged ();
      }
    }
    #region private callbacks

    public void maData_MonitoredArrayDataChangedEvent ( IMonitoredArray maSender, int iIndex )
    {

      // Every row added to maData gets the data-change handler. Index -1 is skipped. A replaced
      // selected row is rebound so Intensity returns the new array.
      if ( maSender == maData && iIndex >= 0 )
      {
        MonitoredArrayDouble maInsert = (MonitoredArrayDouble)maData[ iIndex ];
        maInsert.MonitoredArrayDataChangedEvent += new MonitoredArrayDataChanged ( OnDataChangedCallback );

        if ( iIndex == iSelectedRow )
        {
          madSelectedRow = maInsert; // same class but the older is empty !
        }
        FireDataChanged ();
      }
    }

    public void maData_MonitoredArrayDataChangingEvent ( IMonitoredArray maSender, int iIndex )
    {
      // Detaches the handler from a row before it is replaced or removed.
      if ( maSender == maData && iIndex > 0 )
      {
        MonitoredArrayDouble maRemove = (MonitoredArrayDouble) maData[iIndex];
        maRemove.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( OnDataChangedCallback );
        FireDataChanged ();
      }
    }
    #endregion

    /// <summary>
    /// Opens a spectrum file and copies only the data into the wavelengths of this spectrum.
    /// </summary>
    /// <param name="szFileName">The file name.</param>
    public bool OpenCalibrationData ( string szFileName )
    {
      SpectrumFile specFile = new SpectrumFile ();

      ISpectrum specResult = specFile.Open ( szFileName );

      if ( specResult != null )
      {
        specResult.SelectedRowIndex = 0;
        // A file without valid wavelengths supplies its intensity row as the wavelength values.
        if ( specResult.IsWavelengthValid )
        {
          Wavelength = specResult.Wavelength;
        }
        else
        {
          Wavelength = specResult.Intensity;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Crop the spectrum to the selected channel range.
    /// </summary>
    /// <param name="iLowChannel">The lower channel limit.</param>
    /// <param name="iHighChannel">The upper channel limit.</param>
    public bool Crop ( int iLowChannel, int iHighChannel )
    {
      int ico1;
      int iNumChannel = NChannel;
      // The range is clamped to valid channels with low below high. With 1024 channels, Crop(100,
      // 5000) keeps channels 100..1023, which is 924 channels.
      iHighChannel = Math.Min ( iHighChannel, iNumChannel - 1 );
      iHighChannel = Math.Max ( iHighChannel, 0 );

      iLowChannel = Math.Min ( iLowChannel, iHighChannel - 1 );
      iLowChannel = Math.Max ( iLowChannel, 0 );

      // Only a spectrum whose upper limit clamps to 0 ends here; the crop is refused.
      if ( iLowChannel == iHighChannel )
      {
        return false;
      }

      SuspendEvents ();
      bool bOldValidFlag = this.IsWavelengthValid;
      MonitoredArrayDouble aList = new MonitoredArrayDouble ( Wavelength.ToVector ().SubVector ( iLowChannel,
        iHighChannel - iLowChannel + 1 ) );
      for ( ico1 = 0; ico1 < Rows.Count; ico1++ )
      {
        Rows[ ico1 ] = new MonitoredArrayDouble ( ((MonitoredArrayDouble)Rows[ico1]).ToVector ().SubVector ( iLowChannel,
        iHighChannel - iLowChannel + 1 ));
      }
      // Wavelengths are assigned after the rows so NChannel already reflects the cropped length.
      // An uncalibrated spectrum is marked invalid again, because the Wavelength setter always
      // raises the flag.
      Wavelength = aList;
      if ( bOldValidFlag == false )
      {
        IsWavelengthValid = false;
      }
      bDataModified = true;
      pfmInternal = PrepareFitMode.Unprepared;
      Modified = true;
      // Markers are reset because the old positions refer to the uncropped channel numbering.
      ResetAllMarkers ();
      ResumeEvents ();

      return true;
    }

    /// <summary>
    /// Specifies the value of the spectrum at the current marker position.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "The spectrum value at the current marker position." )]
    public double MarkerValue
    {
      get 
      {
        // Linear interpolation between the two channels around a fractional marker. Marker 10.25
        // gives 0.75 * I[10] + 0.25 * I[11]. At the last channel both indices clamp to the same
        // channel, so that value is returned.
        int iMarkerLow = Convert.ToInt32 ( Math.Floor ( Marker ) );
        int iMarkerHigh = iMarkerLow + 1;
        
        iMarkerLow = Math.Max ( iMarkerLow, 0 );
        iMarkerLow = Math.Min ( iMarkerLow, NChannel - 1 );

        iMarkerHigh = Math.Max ( iMarkerHigh, 0 );
        iMarkerHigh = Math.Min ( iMarkerHigh, NChannel - 1 );

        double dFrac = Marker - iMarkerLow;

        return Intensity[iMarkerLow] * ( 1 - dFrac ) + Intensity[iMarkerHigh] * dFrac;
      }
    }

    /// <summary>
    /// Specifies the value of the wavelength at the current marker position.
    /// </summary>
    [Category ( "Marker" )]
    [Description ( "The wavelength or channel number at the current marker position." )]
    public double MarkerWavelength
    {
      get
      {
        int iMarkerLow = Convert.ToInt32 ( Math.Floor ( Marker ) );
        int iMarkerHigh = iMarkerLow + 1;

        iMarkerLow = Math.Max ( iMarkerLow, 0 );
        iMarkerLow = Math.Min ( iMarkerLow, NChannel - 1 );

        iMarkerHigh = Math.Max ( iMarkerHigh, 0 );
        iMarkerHigh = Math.Min ( iMarkerHigh, NChannel - 1 );

        double dFrac = Marker - iMarkerLow;

        return Wavelength[ iMarkerLow ] * ( 1 - dFrac ) + Wavelength[ iMarkerHigh ] * dFrac;
      }
      set
      {
        Vector vWavelengths = Wavelength.ToVector ();

        // Inverse of the getter: locate the wavelength interval around the value and convert it to
        // a fractional channel. With wavelengths 300.0 at channel 40 and 300.5 at 41, the value
        // 300.2 gives frac 0.4 and Marker 40.4.
        int iMarkerLow = vWavelengths.FindIndex ( value, Vector.EIndexConditions.LESSEQUAL );
        int iMarkerHigh = iMarkerLow + 1;

        iMarkerLow = Math.Min ( iMarkerLow, vWavelengths.Size - 1 );
        iMarkerLow = Math.Max ( iMarkerLow, 0 );
        iMarkerHigh = Math.Min ( iMarkerHigh, vWavelengths.Size - 1 );
        iMarkerHigh = Math.Max ( iMarkerHigh, 0 );

        double dDelta = vWavelengths[ iMarkerHigh ] - vWavelengths[ iMarkerLow ];
        double dFrac = ( value - vWavelengths[ iMarkerLow ] ) / dDelta;

        Marker = iMarkerHigh * dFrac + iMarkerLow * ( 1 - dFrac );
      }
    }


    /// <summary>
    /// Specifies the maximum value on the chart's Y axis if the axis  is
    /// set to manual or auto scaling.
    /// </summary>
    [Category ( "View" )]
    [Description ( "Set the maximum value on the chart's Y axis." )]
    public double ChartYAxisMax
    {
      get 
      {
        return Convert.ToDouble( Properties[ "ChartYAxisMax"] );
      }
      set 
      {
        if ( value != ChartYAxisMax )
        {
          Properties[ "ChartYAxisMax" ] = value;
          FireDataChanged ();
        }
      }
    }

    /// <summary>
    /// Specifies the minimum value on the chart's Y axis if the axis  is
    /// set to manual or auto scaling.
    /// </summary>
    [Category ( "View" )]
    [Description ( "Set the minimum value on the chart's Y axis." )]
    public double ChartYAxisMin
    {
      get
      {
        return Convert.ToDouble ( Properties[ "ChartYAxisMin" ] );
      }
      set
      {
        if ( value != ChartYAxisMin )
        {
          Properties[ "ChartYAxisMin" ] = value;
          FireDataChanged ();
        }
      }
    }

    /// <summary>
    /// Specifies the scaling mode of the chart's Y axis.
    /// </summary>
    [Category ( "View" )]
    [Description ( "Set the chart's Y axis scaling mode." )]
    public ChartAxisMode ChartYAxis
    {
      get
      {
        if ( Properties [ "ChartYAxis" ] != null)
        {
          return (ChartAxisMode) Properties[ "ChartYAxis" ];
        }
        return ChartAxisMode.Auto;
      }
      set
      {
        if ( value != ChartYAxis )
        {
          Properties[ "ChartYAxis" ] = value;
          FireDataChanged ();
        }
      }
    }

    /// <summary>
    /// Specifies the draw style of the chart.
    /// </summary>
    [Category ( "View" )]
    [Description ( "Set the chart's drawing style." )]
    public ChartStyle ChartDrawStyle
    {
      get
      {
        if ( Properties[ "ChartDrawStyle" ] != null )
        {
          return (ChartStyle)Properties[ "ChartDrawStyle" ];
        }
        return ChartStyle.Line;
      }
      set
      {
        if ( value != ChartDrawStyle )
        {
          Properties[ "ChartDrawStyle" ] = value;
          FireDataChanged ();
        }
      }
    }

    /// <summary>
    /// Specifies the label of the chart's Y axis.
    /// </summary>
    [Category ( "View" )]
    [Description ( "Set the chart's Y axis label." )]
    public string ChartYAxisLabel
    {
      get
      {
        string szLabel = Convert.ToString( Properties[ "ChartYAxisLabel" ] );
        if ( szLabel != null && szLabel.Length > 0)
        {
          return szLabel;
        }
        // Without an explicit label the Y axis label follows the intensity scale.
        switch ( IntensityScale )
        {
          case Scale.Intensity:
            return "Intensity";

          case Scale.OpticalDensity:
            return "Optical Density";
          default:
            return "Unknown";
        }
      }
      set
      {
        if ( value != ChartYAxisLabel )
        {
          Properties[ "ChartYAxisLabel" ] = value;
          FireDataChanged ();
        }
      }
    }

    /// <summary>
    /// Specifies the label of the chart's X axis.
    /// </summary>
    [Category ( "View" )]
    [Description ( "Set the chart's X axis label." )]
    public string ChartXAxisLabel
    {
      get
      {
        string szLabel = Convert.ToString ( Properties[ "ChartXAxisLabel" ] );
        if ( szLabel != null && szLabel.Length > 0 )
        {
          return szLabel;
        }

        return "Channels";
      }
      set
      {
        if ( value != ChartXAxisLabel )
        {
          Properties[ "ChartXAxisLabel" ] = value;
          FireDataChanged ();
        }
      }
    }

    /// <summary>
    /// The wavelength of the center channel.
    /// </summary>
    [Category ( "Information" )]
    [Description ( "The wavelength of the center channel." )]
    public double CenterWavelength
    {
      get
      {
        // With valid wavelengths the center value is read from channel NChannel / 2. Otherwise the
        // stored property is returned.
        if ( IsWavelengthValid == true )
        {
          return Wavelength [ NChannel / 2];
        }
        return Convert.ToDouble ( Properties[ "CenterWavelength" ] );
      }
      set
      {
        Properties[ "CenterWavelength" ] = value;
        // Without a dispersion only the stored property changes. The calibration polynomial is
        // kept.
        double dDispersion = WavelengthLinearDispersion;
        if ( dDispersion != 0.0 )
        {
          // The offset term makes the polynomial hit the given center wavelength at the middle
          // channel. Example: 1024 channels, center 400.0, dispersion 0.1 give 400.0 - 512 * 0.1 =
          // 348.8. Channel 512 then maps to 348.8 + 512 * 0.1 = 400.0.
          double dCalib = value - Math.Round ( NChannel / 2.0, 0 ) * dDispersion;
          SuspendEvents ();
          CalibPolynomial.Clear ();
          CalibPolynomial.Add ( dCalib );
          CalibPolynomial.Add ( dDispersion );
          ResumeEvents ();
        }
      }
    }

    /// <summary>
    /// The linear wavelength dispersion coefficient.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The linear wavelength dispersion coefficient." )]
    public double WavelengthLinearDispersion
    {
      get
      {
        // Coefficient 1 is the linear term of the polynomial. The stored property is used only
        // when the polynomial has fewer than two coefficients.
        if ( CalibPolynomial != null && CalibPolynomial.Count > 1 )
        {
          return CalibPolynomial[ 1 ];
        }
        return Convert.ToDouble ( Properties[ "WavelengthLinearDispersion" ] );
      }
      set
      {
        Properties[ "WavelengthLinearDispersion" ] = value;
        // The polynomial is rebuilt only for a non-zero dispersion with a positive center
        // wavelength, using the same offset rule as CenterWavelength. Example: center 400.0,
        // dispersion 0.1 and 1024 channels give [348.8, 0.1].
        if ( value != 0.0 && CenterWavelength > 0.0 )
        {
          double dCalib = CenterWavelength - Math.Round ( NChannel / 2.0, 0 ) * value;
          SuspendEvents ();
          CalibPolynomial.Clear ();
          CalibPolynomial.Add ( dCalib );
          CalibPolynomial.Add ( value );
          ResumeEvents ();
        }
      }
    }

    /// <summary>
    /// The wavelength of the center channel.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The wavelength of the center channel." )]
    [Browsable(false)]
    public double Wavelength1
    {
      get
      {
        return CenterWavelength;
      }
      set
      {
        CenterWavelength = value;
      }
    }

    /// <summary>
    /// The linear wavelength dispersion coefficient.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The linear wavelength dispersion coefficient." )]
    [Browsable ( false )]
    public double Wavelength2
    {
      get
      {
        return WavelengthLinearDispersion;
      }
      set
      {
        WavelengthLinearDispersion = value;
      }
    }
    /// <summary>
    /// The scan geometry of the scanning device.
    /// </summary>
    [Category ( "Information Details" )]
    [Description ( "The scan geometry." )]
    public ScanGeometry ScanGeometry
    {
      get
      {
        // Built on first access when the property list holds none.
        if ( Properties[ "ScanGeometry" ] == null )
        {
          UpdateScanGeometry ();
        }

        return (ScanGeometry) Properties[ "ScanGeometry" ];
      }
      set
      {
        SuspendEvents ();
        Properties[ "ScanGeometry" ] = value;
        // Changes inside the geometry object are reported as a change of the "ScanGeometry"
        // property.
        if ( value != null )
        {
          value.ScanGeometryChanged += new EventHandler ( ScanGeometryChanged );
        }
        ResumeEvents ();
      }
    }

    /// <summary>
    /// Specifies the default calibration polynomial.
    /// </summary>
    public static MonitoredArrayDouble DefaultCalibPolynomial
    {
      get
      {
        return madDefaultCalib;
      }
      set
      {
        // The new default is stored and also written to the configuration. Instances already
        // created keep their polynomials.
        madDefaultCalib = value;
        IConfiguration config = ConfigurationFactory.CreateConfiguration ( typeof ( Spectrum ).Assembly, true );
        config.Section = "Calibration";
        config.SetStringArray ( "Spectrum", madDefaultCalib.ToStringArray () );
      }
    }

    /// <summary>
    /// Specifies the default number of the spectra's channels.
    /// </summary>
    public static int DefaultNChannels
    {
      get
      {
        return iDefaultNChannels;
      }
      set
      {
        // Values below 8 are ignored and are not written to the configuration.
        if ( value >= 8 )
        {
          iDefaultNChannels = value;
          IConfiguration config = ConfigurationFactory.CreateConfiguration ( typeof ( Spectrum ).Assembly, true );
          config.Section = "Defaults";
          config.SetInt32 ( "NumChannels", DefaultNChannels );
        }
      }
    }

    /// <summary>
    /// Specifies if the name of the spactra is always linked with the object key.
    /// </summary>
    public static bool LinkName2ObjectKey
    {
      get
      {
        return bLinkName2ObjectKey;
      }
      set
      {
        bLinkName2ObjectKey = value;
        IConfiguration config = ConfigurationFactory.CreateConfiguration ( typeof ( Spectrum ).Assembly, true );
        config.Section = "Defaults";
        config.SetBoolean ( "LinkName2ObjectKey", value );
      }
    }

    /// <summary>
    /// Set this flag to serialize all contained object as well.
    /// </summary>
    public static bool SerializeAllMembers
    {
      get
      {
        return serializeAllMembers;
      }
      set
      {
        serializeAllMembers = value;
      }
    }

    /// <summary>
    /// Disposes the spectrum and removes all references so that the object can
    /// be destructed automatically.
    /// </summary>
    public void Dispose ()
    {
      if ( licAllowed != null )
      {
        licAllowed.Dispose ();
        licAllowed = null;
      }

      // send dispose event
      FireDisposingEvent ();

      // All arrays are suspended before they are cleared, so the teardown raises no change events
      // back into this spectrum.
      SuspendEvents ();

      if ( maData != null )
      {
        maData.SuspendEvents ();
      }

      if ( maFitRange != null )
      {
        maFitRange.SuspendEvents ();
      }

      if ( dmaWavelength != null )
      {
        dmaWavelength.SuspendEvents ();
      }

      if ( dmaCalibPolynomial != null )
      {
        dmaCalibPolynomial.SuspendEvents ();
      }

      if ( maMultiCharts != null )
      {
        RemoveAllMultiCharts ();
      }


      if ( maOverlays != null )
      {
        RemoveAllOverlays ();
      }

      if ( maData != null )
      {
        maData.MonitoredArrayDataChangingEvent -= new MonitoredArrayDataChanged ( maData_MonitoredArrayDataChangingEvent );
        maData.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( maData_MonitoredArrayDataChangedEvent );
        maData.Clear ();
      }
      maData = null;

      if ( maFitRange != null )
      {
        maFitRange.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( OnFitRangeChangedCallback );
        maFitRange.Clear ();
      }
      maFitRange = null;

      madSelectedRow = null;

      if ( dmaCalibPolynomial != null )
      {
        dmaCalibPolynomial.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( OnCalibPolynomialChangedCallback );
        dmaCalibPolynomial.Clear ();
      }
      dmaCalibPolynomial = null;

      if ( dmaWavelength != null )
      {
        dmaWavelength.MonitoredArrayDataChangedEvent -= new MonitoredArrayDataChanged ( OnWavelengthChangedCallback );
        dmaWavelength.Clear ();
      }
      dmaWavelength = null;

      scList = null;

      if ( splProp != null )
      {
        splProp.SpectrumPropertyListChangedEvent -= new SpectrumPropertyListChanged ( OnPropertyChangedCallback );
        splProp.Clear ();
      }
      splProp = null;
    }

    /// <summary>
    /// Suspend the dispose event.
    /// (Can be useful if an instance of the class is created to
    /// avoid boring spirals).
    /// </summary>
    public static void SuspendDisposeEvent ()
    {
      // A single process-wide counter, so suspending affects every spectrum. Resume clamps it at
      // zero.
      iSuspendDisposeEvent ++;
    }

    /// <summary>
    /// Resume the dispose event. (can be useful if an instance of the class
    /// is created to avoid boring spirals).
    /// </summary>
    public static void ResumeDisposeEvent ()
    {
      iSuspendDisposeEvent --;
      if ( iSuspendDisposeEvent < 0 )
      {
        iSuspendDisposeEvent = 0;
      }
    }
    #region ICustomTypeDescriptor Members

    /// <summary>
    /// Return the converter instance.
    /// </summary>
    /// <returns>The converter instance.</returns>
    public TypeConverter GetConverter ()
    {
      return TypeDescriptor.GetConverter ( this, true );
    }


    /// <summary>
    /// Returns an array of attributes for this type.
    /// </summary>
    /// <param name="attributes">The attributes.</param>
    /// <returns>The event descriptors.</returns>
    public EventDescriptorCollection GetEvents ( Attribute[] attributes )
    {
      return TypeDescriptor.GetEvents ( this, attributes, true );
    }

    /// <summary>
    /// Returns an array of attributes for this type.
    /// </summary>
    /// <returns>The event descriptors.</returns>
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents ()
    {
      return TypeDescriptor.GetEvents ( this, true );
    }

    /// <summary>
    /// Returns the name of the object if any is set,
    /// returns null otherwise.
    /// </summary>
    /// <returns>The name of the object if any is set, null otherwise.</returns>
    public string GetComponentName ()
    {
      return TypeDescriptor.GetComponentName ( this, true );
    }

    /// <summary>
    /// Returns an opject who owns the spceified property descriptor.
    /// </summary>
    /// <param name="pd">The descriptor of a property.</param>
    /// <returns>The actual property owner.</returns>
    public object GetPropertyOwner ( PropertyDescriptor pd )
    {
      return this;
    }

    /// <summary>
    /// Return the object's attributes.
    /// </summary>
    /// <returns>The object's attributes.</returns>
    public AttributeCollection GetAttributes ()
    {
      return TypeDescriptor.GetAttributes ( this, true );
    }

    /// <summary>
    /// Check whether the property descriptor describes a static property.
    /// </summary>
    /// <param name="name">The property name.</param>
    /// <returns>bool, True if the property is static.</returns>
    protected bool IsStaticProperty ( string name )
    {
      // Get the items properties.
      if ( name.Equals ( "Temperature" ) )
      {
        return true;
      }

      PropertyInfo[] objProperties =
        this.GetType ().GetProperties ();

      foreach ( PropertyInfo objProp in objProperties )
      {
        // Check to see if one of the properties has
        // the same property name as the property
        // that is being requested.
        if ( objProp.Name.Equals ( name ) )
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns an array of attributes for this type.
    /// </summary>
    /// <param name="attributes">The attributes.</param>
    /// <returns>The property descriptors.</returns>
    public PropertyDescriptorCollection GetProperties ( Attribute[] attributes )
    {
      // Create a collection object to hold the property 
      // descriptors.
      PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties ( this, attributes, true );

      ArrayList pdcArrayList = new ArrayList ( pdc );


      // Adds one descriptor per property-list entry that carries the requested attributes, next to
      // the reflected properties.
      foreach ( DictionaryEntry de in Properties )
      {
        ISpectrumProperty prop = (ISpectrumProperty)de.Value;
        SpectrumProperty.SpectrumPropertyDescriptor pd = new SpectrumProperty.SpectrumPropertyDescriptor ( prop );
        if ( pd.Attributes.Contains ( attributes ) == true && ( IsStaticProperty ( pd.DisplayName ) == false) )
        {
          pdcArrayList.Add ( pd );
        }
      }

      // Return the collection.
      return new PropertyDescriptorCollection ( (PropertyDescriptor[])pdcArrayList.ToArray ( typeof ( PropertyDescriptor ) ) );
    }

    /// <summary>
    /// Returns the properties with no attributes.
    /// </summary>
    /// <returns>The property descriptors.</returns>
    public PropertyDescriptorCollection GetProperties ()
    {
      return GetProperties ( new Attribute[] { } );
    }

    /// <summary>
    /// Returns the editor of the specified type.
    /// </summary>
    /// <param name="editorBaseType">The editor of the given type.</param>
    /// <returns>The editor object.</returns>
    public object GetEditor ( Type editorBaseType )
    {
      return TypeDescriptor.GetEditor ( this, editorBaseType, true );
    }

    /// <summary>
    /// Gets the default property if any is available.
    /// </summary>
    /// <returns>The default property.</returns>
    public PropertyDescriptor GetDefaultProperty ()
    {
      return TypeDescriptor.GetDefaultProperty ( this, true );
    }

    /// <summary>
    /// Gets the default event if any is available.
    /// </summary>
    /// <returns>The default event.</returns>
    public EventDescriptor GetDefaultEvent ()
    {
      return TypeDescriptor.GetDefaultEvent ( this, true );
    }

    /// <summary>
    /// Returns the name of the class.
    /// </summary>
    /// <returns>The name of the class.</returns>
    public string GetClassName ()
    {
      return TypeDescriptor.GetClassName ( this, true );
    }


    /// <summary>
    /// Called if the scan geometry has changed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Additional event arguemnts.</param>
    public void ScanGeometryChanged ( object sender, System.EventArgs e )
    {
      FirePropertyChanged ( "ScanGeometry" );
    }

    #endregion

    /// <summary>
    /// Set the current marker postion to absolut maxima or minima of the spectrum.
    /// </summary>
    /// <param name="mode">Specify setting maximum or minimum.</param>
    public void AutoSetMarker ( SetMarkerMode mode )
    {
      switch ( mode )
      {
        // The strict comparison keeps the first channel holding the extreme value when several are
        // equal.
        case SetMarkerMode.MaxIntensity:
        {
          double dMax = Intensity [ MathLow ];
          int iMarker = MathLow;
          for ( int i1 = MathLow; i1 <= MathHigh; i1++ )
          {
           if ( Intensity [ i1 ] > dMax)
           {
             dMax = Intensity [ i1 ];
             iMarker = i1;
            }
          }
          Marker = iMarker;
          return;
        }
        case SetMarkerMode.MinIntensity:
        {
          double dMin = Intensity [ MathLow ];
          int iMarker = MathLow;
          for ( int i1 = MathLow; i1 <= MathHigh; i1++ )
          {
            if ( Intensity [ i1 ] < dMin )
            {
              dMin = Intensity [ i1 ];
              iMarker = i1;
            }
          }
          Marker = iMarker;
          return;
        }
      }
    }

    /// <summary>
    /// Specify the scale of the spectrum's intensity axis.
    /// </summary>
    [Category ( "Spectral Data" )]
    [Description ( "The scale of the intensity values." )]
    public Scale IntensityScale
    {
      get
      {
        object intensity = Properties[ "IntensityScale" ];
        if ( intensity == null )
        {
          // The default scale is written into the property list on first read, so it is stored
          // from then on.
          intensity = Properties [ "IntensityScale" ] = Scale.Intensity;
        }
        return (Scale) intensity;
      }
      set
      {
        Properties[ "IntensityScale" ] = value;
        FireDataChanged ();
      }
    }


    #region User defined properties

    /// <summary>
    /// An additional user defined string.
    /// </summary>
    [Category ( "User Properties" )]
    [Description ( "Additional user defined spectrum property." )]
    public string UserParam1
    {
      get
      {
        return (string) Properties[ "UserParam1"];
      }
      set
      {
        Properties[ "UserParam1" ] = value;
      }
    }

    /// <summary>
    /// An additional user defined string.
    /// </summary>
    [Category ( "User Properties" )]
    [Description ( "Additional user defined spectrum property." )]
    public string UserParam2
    {
      get
      {
        return (string)Properties[ "UserParam2" ];
      }
      set
      {
        Properties[ "UserParam2" ] = value;
      }
    }

    /// <summary>
    /// An additional user defined string.
    /// </summary>
    [Category ( "User Properties" )]
    [Description ( "Additional user defined spectrum property." )]
    public string UserParam3
    {
      get
      {
        return (string)Properties[ "UserParam3" ];
      }
      set
      {
        Properties[ "UserParam3" ] = value;
      }
    }

    /// <summary>
    /// An additional user defined string.
    /// </summary>
    [Category ( "User Properties" )]
    [Description ( "Additional user defined spectrum property." )]
    public string UserParam4
    {
      get
      {
        return (string)Properties[ "UserParam4" ];
      }
      set
      {
        Properties[ "UserParam4" ] = value;
      }
    }

    /// <summary>
    /// An additional user defined string.
    /// </summary>
    [Category ( "User Properties" )]
    [Description ( "Additional user defined spectrum property." )]
    public string UserParam5
    {
      get
      {
        return (string)Properties[ "UserParam5" ];
      }
      set
      {
        Properties[ "UserParam5" ] = value;
      }
    }

    /// <summary>
    /// An additional user defined string.
    /// </summary>
    [Category ( "User Properties" )]
    [Description ( "Additional user defined spectrum property." )]
    public string UserParam6
    {
      get
      {
        return (string)Properties[ "UserParam6" ];
      }
      set
      {
        Properties[ "UserParam6" ] = value;
      }
    }

    /// <summary>
    /// An additional user defined string.
    /// </summary>
    [Category ( "User Properties" )]
    [Description ( "Additional user defined spectrum property." )]
    public string UserParam7
    {
      get
      {
        return (string)Properties[ "UserParam7" ];
      }
      set
      {
        Properties[ "UserParam7" ] = value;
      }
    }

    /// <summary>
    /// An additional user defined string.
    /// </summary>
    [Category ( "User Properties" )]
    [Description ( "Additional user defined spectrum property." )]
    public string UserParam8
    {
      get
      {
        return (string)Properties[ "UserParam8" ];
      }
      set
      {
        Properties[ "UserParam8" ] = value;
      }
    }
    #endregion
  }
  public delegate void SpectrumChangedEventHandler(DoasCore.Spectra.ISpectrum dsSender);
  public enum SetMarkerMode {
    MaxIntensity,
    MinIntensity
  }
  public delegate void SpectraPropertyChangedEventHandler(ISpectraCollection scSender, string szSpectrumKey,
                                                          ISpectrum specData, object objPropertyKey);
  public delegate void SpectraEventHandler(ISpectraCollection dsSender, string szKey, ISpectrum dsSpec);
  /// <summary>
  /// This is shared by the property, statistics and marker change events of ISpectrum, so one
  /// handler can serve all three.
  /// </summary>
  public delegate void SpectrumPropertyChangedEventHandler(ISpectrum specData, object objPropertyKey);
}
