/*
 * Fits a measured spectrum as a sum of scaled reference spectra plus optional polynomials, then
 * stores, writes and charts the result. DoFit prepares the target and every reference, applies
 * each reference's coefficient, shift and squeeze options, and builds a model function according
 * to the model type. It then runs a minimizer and computes a residual. Its finally block copies
 * the fitted values into the DoasFitReferenceInfo records and removes all parameter constraints
 * again. AppendResultToFile and PrepareFitResultSpectrum read the state left by the last DoFit
 * call, so they need one first. Save and Open persist only the configuration fields, and the
 * static PolynomialFit and GaussFit fit a single function to one spectrum.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.ComponentModel;
using System.Text;
using DoasCore.Spectra;
using DoasCore.Math.Fit;
using DoasCore.IO;

namespace DoasCore.Math
{
	/// <summary>
	/// Fit function to fit observations by adding up scaled reference spectra,
	/// accounting for instrument functions defined by shift and squeeze.
	/// </summary>
	[LicenseProvider(typeof(DoasCore.Licensing.LicenseKeyProvider))]
	[Serializable()]
	public class DoasFit: ISerializable, IDeserializationCallback
	{

		#region Fields

		/// <summary>
		/// The model function built by DoFit. Like every NonSerialized fit object it is null after
		/// construction or Open, and each DoFit builds it again.
		/// </summary>
		[NonSerialized]
		protected SimpleDOASFunction sdfDoas;
		/// <summary>
		/// Multiplicative polynomial of order iPolyOrder, rebuilt on every DoFit. It joins the
		/// model as an extra reference only when its Order is 0 or more.
		/// </summary>
		[NonSerialized]
		protected PolynomialFunction pfPoly;
		/// <summary>
		/// Offset polynomial of order iPolyAdditionalOrder, rebuilt on every DoFit. The code uses
		/// it only where its Order is at least 0.
		/// </summary>
		[NonSerialized]
		protected PolynomialFunction pfPolyAdditional;
		[NonSerialized]
		protected StandardMetricFunction smfDist;
		/// <summary>
		/// Minimizer of the last DoFit. FitSteps, ChiSquare, EvaluationTime and the Standard
		/// residual are read from it, so those properties need a DoFit that got as far as building
		/// it.
		/// </summary>
		[NonSerialized]
		protected StandardFit sfFit;
		/// <summary>
		/// The measured spectrum being fitted. It is not stored in the scenario file, so after Open
		/// it must be set through TargetSpectrum or DoFit(ISpectrum).
		/// </summary>
		[NonSerialized]
		protected Spectrum specTarget;
		/// <summary>
		/// Function that ResultSpectrum returns. In the Standard model it is sdfDoas itself; in
		/// IntensityFitting it is the logarithm of exp(sdfDoas) plus the offset polynomial.
		/// </summary>
		[NonSerialized]
		protected ParamFunction funcResult;
		/// <summary>
		/// Residual of the last fit, taken from sfFit in the Standard model or computed as target
		/// minus ResultSpectrum over the fit range in IntensityFitting.
		/// </summary>
		[NonSerialized]
		protected DOASVector vectorResidual;
		/// <summary>
		/// Selects the branch DoFit takes; a value outside the enum makes DoFit fail with an error
		/// text.
		/// </summary>
		protected ModelType mtModel;
		protected int iPolyOrder;
		protected bool bLogTargetSpectrum;
		/// <summary>
		/// One record per reference: its spectrum, its parameter options on input and the fitted
		/// values on output. DoFit fails at once when this is null.
		/// </summary>
		protected DoasFitReferenceInfo[] dfriReferences;
		/// <summary>
		/// Scenario fit ranges. If empty when DoFit starts, they are copied from the target; either
		/// way they are then pushed onto the target.
		/// </summary>
		protected DoasCore.Utils.IMonitoredArray maFitRanges;
		/// <summary>
		/// True when the last DoFit prepared data by channel rather than wavelength;
		/// PrepareFitResultSpectrum then marks its output as having no valid wavelength axis.
		/// </summary>
		[NonSerialized]
		protected bool bFitUsedChannels;
		/// <summary>
		/// When set, AppendResultToFile writes "; " prefixed lines before the column header of a
		/// new file.
		/// </summary>
		protected bool bExtendedResultHeader;
		[NonSerialized]
		private License licAllowed;
		/// <summary>
		/// Message of the last failure in DoFit or AppendResultToFile; DoFit clears it when it
		/// starts.
		/// </summary>
		protected string szErrorText = "";
		protected int iMaxSteps = 1000;
		/// <summary>
		/// Entries are both option keywords ("FitErrors", "FitAdditionalResults", "FitPolynomial"),
		/// bracket tags such as "[iFitParam1]" and names of target properties written as result
		/// columns.
		/// </summary>
		protected string[] arrayResultSpectrumProperties = new string[] {"FitAdditionalResults", "StartDate", "StartTime"};
		/// <summary>
		/// Convergence criterion handed to every minimizer DoFit creates.
		/// </summary>
		protected double fDeltaRelChiSquare = 0.001;
		protected bool bNormalizeReferences = true;
		/// <summary>
		/// Defaults to -1, which leaves the offset polynomial out of the model, the result file and
		/// the charts.
		/// </summary>
		protected int iPolyAdditionalOrder = -1;
		protected string sUserComment = "";
		/// <summary>
		/// Set by Save and Open and printed in the extended result header. GetObjectData does not
		/// write it, so it is not kept inside the scenario file.
		/// </summary>
		protected string sCurrentFitScenarioFileName = "";

		#endregion // Fields

		#region Static Methods

		/// <summary>
		/// Static, so one value is shared by all instances: the message of the most recent Save or
		/// Open failure.
		/// </summary>
		protected static string szSoapError = "";

		/// <summary>
		/// Saves DoasFit to fit scenario file.
		/// </summary>
		/// <param name="dfFit">The fit to be saved.</param>
		/// <param name="szFileName">Name of the fit scenario file.</param>
		/// <returns>Succeeded or not.</returns>
		public static bool Save(DoasFit dfFit, string szFileName)
		{
			// Every error is rethrown after recording, so this method either returns true or
			// throws; false is never returned.
			bool bResult = false;
			FileStream fsOpen = null;
			try
			{
				// FileMode.Create overwrites an existing scenario file of the same name.
				fsOpen = new FileStream(szFileName, FileMode.Create);

				// initiate binary formatter to serialize
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfSoap = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// Simple assembly style writes type names without full assembly version
				// information.
				bfSoap.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
				bfSoap.Serialize(fsOpen, dfFit);
				// The file name is recorded only after serialization succeeded.
				dfFit.sCurrentFitScenarioFileName = szFileName;
				bResult = true;
			}
			catch(SerializationException seEx)
			{
				// The message is stored in the static field before rethrowing, so
				// OpenSaveErrorText can show it to callers that catch the exception.
				szSoapError = seEx.Message;
				throw;
			}
			catch(Exception e)
			{
				szSoapError = e.Message;
				throw;
			}
			finally
			{
				// Runs on success and on the rethrown error path, so the file handle is released
				// in both cases.
				if(fsOpen != null) fsOpen.Close();
			}
			return bResult;
		} // Save

		/// <summary>
		/// Initialize DoasFit from fit scenario file.
		/// </summary>
		/// <param name="szFileName">Name of the fit scenario file.</param>
		/// <returns>Fully initialized DoasFit (fit system ready)</returns>
		public static DoasFit Open(string szFileName)
		{
			FileStream fsOpen = null;
			DoasFit dfResult = null;

			try
			{
				// FileShare.Read lets other readers open the same scenario file while it is
				// loaded.
				fsOpen = new FileStream(szFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
 
				// initiate binary formatter to deserialize
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfSoap = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bfSoap.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
				// Types in the stream are resolved through VersionIndependentBinder instead of the
				// formatter's default resolution.
				bfSoap.Binder = new VersionIndependentBinder();
				dfResult = (DoasFit)bfSoap.Deserialize(fsOpen);
				// Deserialization runs the protected serialization constructor; the NonSerialized
				// fit objects and the target are still null here.
				dfResult.sCurrentFitScenarioFileName = szFileName;
			}
			catch(SerializationException seEx)
			{
				// Unlike Save, Open prefixes its messages with "Failed to load. Reason: ".
				szSoapError = "Failed to load. Reason: " + seEx.Message;
				throw;
			}
			catch(Exception e)
			{
				szSoapError = "Failed to load. Reason: " + e.Message;
				throw;
			}
			finally
			{
				// clean up
				if(fsOpen != null) fsOpen.Close();
			}

			
			return dfResult;
		} // Open

		/// <summary>
		/// Static, so it reports the latest Save or Open error of any instance, not of a particular
		/// fit.
		/// </summary>
		public static string OpenSaveErrorText
		{
			get
			{
				return szSoapError;
			}
		}

		
		#endregion // Static Methods

		#region Construction
			
		/// <summary>
		/// LicenseManager.Validate throws a LicenseException when no valid license is granted, so
		/// construction fails without one.
		/// </summary>
		public DoasFit()
		{
			this.licAllowed = LicenseManager.Validate(typeof(DoasCore.Spectra.Spectrum), this);
		} // DoasFit

		/// <summary>
		/// Serialization constructor used by Open. It repeats the license check and reads fields by
		/// the same names GetObjectData writes.
		/// </summary>
		protected DoasFit(SerializationInfo info, StreamingContext context)
		{
			this.licAllowed = LicenseManager.Validate(typeof(DoasCore.Spectra.Spectrum), this);
			// These reads have no fallback: a stream lacking any of these names makes
			// SerializationInfo throw and the whole Open fails.
			szErrorText = info.GetString("szErrorText");
			iMaxSteps = info.GetInt32("iMaxSteps");
			iPolyOrder = info.GetInt32("iPolyOrder");
			bLogTargetSpectrum = info.GetBoolean("bLogTargetSpectrum");
			dfriReferences = (DoasFitReferenceInfo[])info.GetValue("dfriReferences", typeof(DoasFitReferenceInfo[]));
			arrayResultSpectrumProperties = (string[])info.GetValue("arrayResultSpectrumProperties", typeof(string[]));
			maFitRanges = (DoasCore.Utils.IMonitoredArray)info.GetValue("maFitRanges", typeof(DoasCore.Utils.IMonitoredArray));
			mtModel = (ModelType)info.GetValue("mtModel", typeof(ModelType));
			// The remaining values are optional. A missing name throws inside an empty catch, so
			// the field keeps its initializer value, for example 0.001 for fDeltaRelChiSquare or
			// -1 for iPolyAdditionalOrder.
			try
			{
				this.fDeltaRelChiSquare = info.GetDouble("fDeltaRelChiSquare");
			}
			catch{}
			try
			{
				bNormalizeReferences = info.GetBoolean("bNormalizeReferences");
			}
			catch{}
			try
			{
				iPolyAdditionalOrder = info.GetInt32("iPolyAdditionalOrder");
			}
			catch{}

			try
			{
				bExtendedResultHeader = info.GetBoolean("bExtendedResultHeader");
			}
			catch{}
			
			try
			{
				sUserComment = info.GetString("sUserComment");
			}
			catch{}
		} // DoasFit
 
		/// <summary>
		/// Writes the configuration only; the fit objects, the target and
		/// sCurrentFitScenarioFileName are not stored. Any new field must be added here and read in
		/// the serialization constructor under the same name.
		/// </summary>
		[SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand,Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// SetType records DoasFit as the type to rebuild, so a derived instance is read back
			// as a plain DoasFit.
			info.SetType(typeof(DoasFit));
			info.AddValue("szErrorText", szErrorText);
			info.AddValue("iMaxSteps", iMaxSteps);
			info.AddValue("iPolyOrder", iPolyOrder);
			info.AddValue("bLogTargetSpectrum", bLogTargetSpectrum);
			info.AddValue("dfriReferences", dfriReferences);
			info.AddValue("arrayResultSpectrumProperties", arrayResultSpectrumProperties);
			info.AddValue("maFitRanges", maFitRanges);
			info.AddValue("fDeltaRelChiSquare", this.fDeltaRelChiSquare);
			info.AddValue("mtModel", mtModel);
			info.AddValue("bNormalizeReferences", bNormalizeReferences);
			info.AddValue("iPolyAdditionalOrder", iPolyAdditionalOrder);
			info.AddValue("bExtendedResultHeader", bExtendedResultHeader);
			info.AddValue("sUserComment", sUserComment);
		} // GetObjectData
  
		public void OnDeserialization(Object sender)
		{
		} // OnDeserialization
  
		#endregion

		#region Public Properties

		/// <summary>
		/// Empty after a successful DoFit; otherwise the reason of the last failure.
		/// </summary>
		public string ErrorText
		{
			get
			{
				return szErrorText;
			}
		} // ErrorText
  
		/// <summary>
		/// The maximum number of steps to be performed during minimizing.
		/// </summary>
		public int MaxFitSteps
		{
			get
			{
				return iMaxSteps;
			}
			set
			{
				iMaxSteps = value;
			}
		} // MaxFitSteps

		/// <summary>
		/// The order of the polynomial which may be added to the reference sum
		/// to account for Rayleigh scattering effects.
		/// </summary>
		public int PolynomialOrder
		{
			get
			{
				return iPolyOrder;
			}
			set
			{
				iPolyOrder = value;
			}
		} // PolynomialOrder

		/// <summary>
		/// The order of an additional to account for e.g. Rayleigh scattering effects.
		/// </summary>
		public int OffsetPolynomialOrder
		{
			get
			{
				return iPolyAdditionalOrder;
			}
			set
			{
				iPolyAdditionalOrder = value;
			}
		} // OffsetPolynomialOrder

		/// <summary>
		/// Set this for convergence criterion.
		/// Fit will stop if the next iteration reduces the chi^2 by less
		/// than the delta specified.
		/// </summary>
		public double DeltaRelChiSquare
		{
			get
			{
				return fDeltaRelChiSquare;
			}
			set
			{
				fDeltaRelChiSquare = value;
			}
		} // DeltaRelChiSquare

		public ModelType Model
		{
			get
			{
				return mtModel;
			}
			set
			{
				mtModel = value;
			}
		} // Model

		/// <summary>
		/// Returns all current reference information
		/// </summary>
		/// <returns>Information about current references</returns>
		public DoasFitReferenceInfo[] ReferencesInfo
		{
			get
			{
				return dfriReferences;
			}
			set
			{
				dfriReferences = value;
			}
		} // ReferencesInfo

		/// <summary>
		/// The setter casts to Spectrum, so an ISpectrum of another class throws
		/// InvalidCastException here.
		/// </summary>
		public ISpectrum TargetSpectrum
		{
			get
			{
				return specTarget;
			}
			set
			{
				specTarget = (Spectrum)value;
			}
		} // TargetSpectrum

		public bool LogTargetSpectrum
		{
			get
			{
				return bLogTargetSpectrum;
			}
			set
			{
				bLogTargetSpectrum = value;
			}
		} // LogTargetSpectrum

		/// <summary>
		/// Reads sfFit directly and throws NullReferenceException before the first DoFit has built
		/// a minimizer.
		/// </summary>
		public int FitSteps
		{
			get
			{
				return sfFit.FitSteps;
			}
		} // FitSteps

		/// <summary>
		/// Chi Square value after Fit.
		/// </summary>
		public double ChiSquare
		{
			get
			{
				return sfFit.ChiSquare;
			}
		} // ChiSquare

		/// <summary>
		/// The residual of the last fit.
		/// </summary>
		public DOASVector Residual
		{
			get
			{
				return this.vectorResidual;
			}
		} // Residual

		/// <summary>
		/// The residual of the last fit as spectrum.
		/// </summary>
		public ISpectrum ResidualSpectrum
		{
			// Builds a new spectrum on each call, pairing the residual with the target's FitRange
			// vector as its wavelength axis.
			get
			{
				Spectrum specResult = new Spectrum();
				specResult.Intensity = new DoasCore.Utils.MonitoredArrayDouble(this.Residual);
				specResult.Wavelength = new DoasCore.Utils.MonitoredArrayDouble(specTarget.FitRange);
				specResult.Name = "Fit Residual";
				specResult.ObjectKey = "Fit Residual";
				return specResult;
			}
		} // ResidualSpectrum

		/// <summary>
		/// Evaluates the fitted model, on the same log scale as the prepared target, at any
		/// wavelengths passed to GetValues.
		/// </summary>
		public ParamFunction ResultSpectrum
		{
			get
			{
				return funcResult;
			}
		} // ResultSpectrum

		/// <summary>
		/// The polynomial of the last fit.
		/// </summary>
		public PolynomialFunction Polynomial
		{
			get
			{
				return pfPoly;
			}
		} // Polynomial

		/// <summary>
		/// The offset polynomial of the last fit.
		/// </summary>
		public PolynomialFunction OffsetPolynomial
		{
			get
			{
				return pfPolyAdditional;
			}
		} // OffsetPolynomial

		/// <summary>
		/// Timespan for performing the fit.
		/// </summary>
		public TimeSpan EvaluationTime
		{
			get
			{
				return sfFit.EvaluationTime;
			}
		} // EvaluationTime

		#endregion // Public Properties

		#region Public Methods

		/// <summary>
		/// Sets the target through the property, so the same cast rule applies, and then fits it.
		/// </summary>
		public bool DoFit(ISpectrum specMeasurement)
		{
			this.TargetSpectrum = specMeasurement;
			return DoFit();
		} // DoFit

		/// <summary>
		/// Returns true on success. On false, ErrorText names the failing step.
		/// </summary>
		public bool DoFit()
		{
			szErrorText = "";
			// Without reference records there is nothing to fit; this returns before any spectrum
			// is touched.
			if(dfriReferences == null)
			{
				szErrorText = "No reference info set!";
				return false;
			}

			// When the scenario has no fit ranges of its own, it adopts the target's through the
			// copying FitRanges setter; the next line then applies the scenario ranges to the
			// target.
			if(maFitRanges == null || maFitRanges.Count <= 0) FitRanges = specTarget.FitRanges;

			specTarget.FitRanges = maFitRanges; 

			// Wavelength-based preparation is the default, but one reference or a target without a
			// valid wavelength axis switches the whole fit to channels. With three references
			// where only the second lacks calibration, the loop stops at the second and every
			// spectrum is prepared by channel.
			PrepareFitMode fitMode = (PrepareFitMode.WavelengthBasedPrepared);
			foreach(DoasFitReferenceInfo dfriItem in dfriReferences)
			{
				if(!(dfriItem.ReferenceSpectrum).IsWavelengthValid) 
				{
					fitMode = PrepareFitMode.ChannelBasedPrepared;
					break;
				}
			}
			if(!specTarget.IsWavelengthValid) fitMode = PrepareFitMode.ChannelBasedPrepared;
			// The flag is tested as a bit mask and kept for PrepareFitResultSpectrum.
			if((fitMode & PrepareFitMode.ChannelBasedPrepared) != 0) bFitUsedChannels = true;
			else bFitUsedChannels = false;
			// The target is prepared with the common mode plus, if requested, the logarithm flag;
			// references below get the normalization flag instead.
			if(!specTarget.PrepareFit(fitMode | (bLogTargetSpectrum? PrepareFitMode.LogarithmSpectrum : 0)))
			{
				szErrorText = "Prepare failed!";
				return false;
			}

			// An empty fit range after preparation leaves nothing to minimize.
			if(specTarget.FitRange.Size <= 0)
			{
				szErrorText = "No fit range defined!";
				return false;
			}

			Spectrum specData, specDataRef;

			// prepare fit
			foreach(DoasFitReferenceInfo dfriItem in dfriReferences)
			{
				// A record without a spectrum aborts the fit with its ObjectKey in the message. No
				// constraints have been set yet at this point, so nothing needs undoing.
				specData = (Spectrum)dfriItem.ReferenceSpectrum;
				if(specData == null)
				{
					szErrorText = "No reference object set for '" + dfriItem.ObjectKey + "'!";
					return false;
				}

				if(!specData.PrepareFit(fitMode | (bNormalizeReferences? PrepareFitMode.NormalizeData : 0)))
				{
					szErrorText = "Prepare reference failed!";
					return false;
				}
			} //foreach(DoasFitReferenceInfo dfriItem in dfriReferences) 

			// Process parameter options given
			foreach(DoasFitReferenceInfo dfriItem in dfriReferences)
			{
				// Options are applied in a second pass, after all references are prepared. A
				// Linked option looks up other references in the list, so they must all be present
				// and valid.
				specDataRef = (Spectrum)dfriItem.ReferenceSpectrum;
				ProcessParameterOptions(dfriItem, specDataRef);
			}

			// prepare auxillary data
			pfPoly = new PolynomialFunction(iPolyOrder);
			// Both polynomials are created fresh on every fit, so Polynomial and OffsetPolynomial
			// always describe the latest attempt.
			pfPolyAdditional = new PolynomialFunction(iPolyAdditionalOrder);

			Vector vectorWavelengths = specTarget.GetXData();
			
			// The target's Y data is exponentiated element by element; for example -0.5 becomes
			// about 0.607 and 0 becomes 1. The cubic spline over these values is used as the
			// measurement in the IntensityFitting branch.
			DOASVector vectorMeasured = new DOASVector(specTarget.GetYData());
			vectorMeasured.Exp();
			CubicSplineFunction csfMeasured = new CubicSplineFunction(vectorWavelengths, (Vector)vectorMeasured);

			// The finally block of this try resets every reference, so every return from here on,
			// success or not, leaves the spectra unconstrained.
			try
			{
				switch(mtModel)
				{
					case ModelType.Standard:
						// Standard model: the references in list order, then the polynomial as one
						// more reference, are summed and fitted directly against the target.
						this.sdfDoas = new SimpleDOASFunction();
						foreach(DoasFitReferenceInfo dfriItem in this.ReferencesInfo)
						{
							specData = ((Spectrum)dfriItem.ReferenceSpectrum);
							this.sdfDoas.AddReference(specData);
						}
						if(this.pfPoly.Order >= 0) this.sdfDoas.AddReference(this.pfPoly);
						// The offset term is the offset polynomial times the reciprocal of the
						// exponentiated measurement, with 0 used where that value is 0. A measured
						// value of 4.0 gives a factor of 0.25 at that point.
						if(this.pfPolyAdditional.Order >= 0)
						{
							Vector vector = new Vector(vectorWavelengths.Size);
							for(int i = 0;i < vector.Size;i ++)
							{
								if(vectorMeasured[i] != 0)
									vector[i] = 1.0/vectorMeasured[i];
								else
									vector[i] = 0.0;
							}
							MulFunction mf = new MulFunction();
							mf.AddOperand(this.pfPolyAdditional);
							mf.AddOperand(new DoasCore.Math.Fit.CubicSplineFunction(vectorWavelengths, vector));
							this.sdfDoas.AddOperand(mf);
						}
						// The metric compares the target with the model; the minimizer built on it
						// becomes sfFit, and the model itself is the result function.
						StandardMetricFunction smfDist = new StandardMetricFunction(this.specTarget, this.sdfDoas);
						this.sfFit = new StandardFit(smfDist);
						this.funcResult = this.sdfDoas;
						break;
					case ModelType.IntensityFitting:
						// IntensityFitting: the same reference sum as in Standard, but the offset
						// polynomial is added outside the exponential further down.
						this.sdfDoas = new SimpleDOASFunction();
						foreach(DoasFitReferenceInfo dfriItem in this.ReferencesInfo)
						{
							specData = ((Spectrum)dfriItem.ReferenceSpectrum);
							this.sdfDoas.AddReference(specData);
						}
						if(this.pfPoly.Order >= 0) this.sdfDoas.AddReference(this.pfPoly);
						smfDist = new StandardMetricFunction(this.specTarget, this.sdfDoas);
						// A least-squares pre-fit of the reference sum against the target over the
						// same range, step limit and criterion, so the main fit starts from its
						// values.
						Minimizer fit = new DoasCore.Math.Fit.LeastSquareFit(smfDist);
						fit.FitRange = this.specTarget.FitRange;
						fit.MaxFitSteps = iMaxSteps;
						fit.DeltaRelChiSquare = this.fDeltaRelChiSquare;
						try
						{
							fit.PrepareMinimize();
							fit.Minimize();
							fit.FinishMinimize();
						}
						catch{}
						// The main fit compares exp(model) plus the offset polynomial with the
						// spline of the exponentiated measurement. ResultSpectrum then takes the
						// logarithm of that sum, so it stays on the log scale of the target.
						SumFunction sumResult = new SumFunction();
						sumResult.AddOperand(new ExpFunction(this.sdfDoas));
						if(this.pfPolyAdditional.Order >= 0) sumResult.AddOperand(this.pfPolyAdditional);
						this.sfFit = new StandardFit(new StandardMetricFunction(csfMeasured, sumResult));
						this.funcResult = new LnFunction(sumResult);
						break;
					default:
						// An unknown model returns here, but the finally block below still runs
						// over all references.
						this.szErrorText = "Unknown model typ!";
						return false;
				} // switch(mtModel)
			
				// prepare minimizing
				sfFit.MaxFitSteps = iMaxSteps;
				sfFit.FitRange = specTarget.FitRange;
				sfFit.DeltaRelChiSquare = this.fDeltaRelChiSquare;
				// Preparation, minimization and clean-up run in this order. Each failure returns
				// false with its own message, and vectorResidual keeps the value of the previous
				// fit.
				if(!sfFit.PrepareMinimize())
				{
					szErrorText = "Prepare minimizing failed!";
					return false;
				}

				// do minimizing
				if(!sfFit.Minimize())
				{
					szErrorText = "Minimizing failed!";
					return false;
				}

				// finally free unused memory
				if(!sfFit.FinishMinimize())
				{
					szErrorText = "Finish minimizing failed!";
					return false;
				}
				switch(mtModel)
				{
					case ModelType.Standard:
						// Standard: the minimizer's own residual is kept.
						this.vectorResidual = this.sfFit.Residual;
						break;
					case ModelType.IntensityFitting:
						// IntensityFitting: residual = target minus ResultSpectrum at each
						// fit-range wavelength. A target value of 2.0 and a model value of 1.9
						// give 0.1.
						Vector vectorFitRange = this.specTarget.FitRange;
						Vector aMeasured = new Vector(vectorFitRange.Size);
						specTarget.GetValues(vectorFitRange, aMeasured);
						Vector aSimulation = new Vector(vectorFitRange.Size);
						ResultSpectrum.GetValues(vectorFitRange, aSimulation);
						this.vectorResidual = new DOASVector(aMeasured);
						this.vectorResidual.Sub(aSimulation);
						break;
				} // switch(mtModel)
			} // try
			catch(Exception e)
			{
				// Any exception in model building or minimizing is turned into a false result with
				// the exception message.
				szErrorText = "Fit failed with the following error: " + e.Message;
				return false;
			}
			finally
			{
				// Runs after every return inside the try, including failures. The fitted
				// coefficient, shift and squeeze, with errors, are copied into each record, so
				// after a failed fit the records hold whatever the spectra held.
				for(int i = 0;i < dfriReferences.Length;i ++)
				{
					specDataRef = (Spectrum)dfriReferences[i].ReferenceSpectrum;
					dfriReferences[i].SetCoefficientValue(DoasFitReferenceInfo.Coefficients.Coefficient, specDataRef.Coefficient);
					dfriReferences[i].SetCoefficientError(DoasFitReferenceInfo.Coefficients.Coefficient, specDataRef.CoefficientError);
					dfriReferences[i].SetCoefficientValue(DoasFitReferenceInfo.Coefficients.Shift, specDataRef.Shift);
					dfriReferences[i].SetCoefficientError(DoasFitReferenceInfo.Coefficients.Shift, specDataRef.ShiftError);
					dfriReferences[i].SetCoefficientValue(DoasFitReferenceInfo.Coefficients.Squeeze, specDataRef.Squeeze);
					dfriReferences[i].SetCoefficientError(DoasFitReferenceInfo.Coefficients.Squeeze, specDataRef.SqueezeError);

					// Fixes, links and limits are cleared from both parameter vectors, so options
					// from this fit do not carry into the next one; DoFit reapplies them from the
					// records each time.
					specDataRef.LinearParameterVector.UnfixAllParameters();
					specDataRef.LinearParameterVector.UnlinkAllParameters();
					specDataRef.LinearParameterVector.ClearAllParameterLimits();

					specDataRef.NonlinearParameterVector.UnfixAllParameters();
					specDataRef.NonlinearParameterVector.UnlinkAllParameters();
					specDataRef.NonlinearParameterVector.ClearAllParameterLimits();
				}
			} // finally

			return true;
		} // DoFit

		/// <summary>
		/// Handles the three parameters in turn, each time setting the spectrum's default from the
		/// record and then applying that parameter's mode.
		/// </summary>
		private void ProcessParameterOptions(DoasFitReferenceInfo dfriItem, Spectrum specData)
		{
			DoasFitReferenceInfo.Coefficients cID = DoasFitReferenceInfo.Coefficients.Coefficient;
			DoasCore.Math.Fit.ReferenceSpectrumFunction.EModelParam eParamID = DoasCore.Math.Fit.ReferenceSpectrumFunction.EModelParam.COEFFICIENT;
			specData.CoefficientDefault = dfriItem.GetCoefficientDefault(cID);
			SetParameterOptions(cID, eParamID, specData, dfriItem);

			cID = DoasFitReferenceInfo.Coefficients.Shift;
			eParamID = DoasCore.Math.Fit.ReferenceSpectrumFunction.EModelParam.SHIFT;
			specData.ShiftDefault = dfriItem.GetCoefficientDefault(cID);
			SetParameterOptions(cID, eParamID, specData, dfriItem);

			cID = DoasFitReferenceInfo.Coefficients.Squeeze;
			eParamID = DoasCore.Math.Fit.ReferenceSpectrumFunction.EModelParam.SQUEEZE;
			specData.SqueezeDefault = dfriItem.GetCoefficientDefault(cID);
			SetParameterOptions(cID, eParamID, specData, dfriItem);
		} // ProcessParameterOptions

		/// <summary>
		/// Translates one mode of the record into a constraint on the spectrum's parameter; the
		/// Normal mode adds none.
		/// </summary>
		private void SetParameterOptions(DoasFitReferenceInfo.Coefficients cID, ReferenceSpectrumFunction.EModelParam eParamID, Spectrum specData, DoasFitReferenceInfo dfriItem)
		{
			switch(dfriItem.GetCoefficientMode(cID))
			{
				case DoasFitReferenceInfo.CoefficientMode.Normal:
					break;
				case DoasFitReferenceInfo.CoefficientMode.Fixed:
					// Fixed holds the parameter at the record's fixed value for this fit.
					specData.FixParameter(eParamID, dfriItem.GetCoefficientFixed(cID));
					break;
				case DoasFitReferenceInfo.CoefficientMode.LimitHard:
					double hl = dfriItem.GetCoefficientLowLimit(cID);
					double hh = dfriItem.GetCoefficientHighLimit(cID);
					// LimitHard and LimitSoft pass the same low and high limits and differ only in
					// the last argument, 0.0 here and 1.0 below.
					specData.SetParameterLimits(eParamID, hl, hh, 0.0);
					break;
				case DoasFitReferenceInfo.CoefficientMode.LimitSoft:
					double sl = dfriItem.GetCoefficientLowLimit(cID);
					double sh = dfriItem.GetCoefficientHighLimit(cID);
					specData.SetParameterLimits(eParamID, sl, sh, 1.0);
					break;
				case DoasFitReferenceInfo.CoefficientMode.Linked:
					// Linked: finds the first record whose ObjectKey equals the link text. If
					// reference "B" links its shift to "A", A's spectrum receives
					// LinkParameter(SHIFT, B's spectrum, SHIFT).
					string szLink = dfriItem.GetCoefficientLink(cID);
					Spectrum specLinkData = null;
					foreach(DoasFitReferenceInfo dfriInfo in this.ReferencesInfo)
					{
						if(szLink == dfriInfo.ObjectKey)
						{
							specLinkData = (Spectrum)dfriInfo.ReferenceSpectrum;
							break;
						}
					}
					// A link text that matches no ObjectKey is silently ignored, leaving the
					// parameter free.
					if(specLinkData != null) specLinkData.LinkParameter(eParamID, specData, eParamID);
					break;
			}
		} // SetParameterOptions

		/// <summary>
		/// Appends the results of the last fit as one line to the file given:
		/// coefficients, shifts and squeezes of all references and, as requested,
		/// their errors, fit statistics, polynomial coefficients and spectrum
		/// properties. A header is written first if the file is empty.
		/// </summary>
		/// <param name="szFileName">Name of the result file.</param>
		/// <returns>Succeeded or not.</returns>
		public bool AppendResultToFile(string szFileName)
		{
			bool bResult = false;
			StreamWriter sw = null;
			bool bPreviousFitResultHeader = false;
			bool bIncludeErrors = false;
			bool bIncludeAdditionalDetails = false;

			bool bFitParam1iFitParam1 = false;
			bool bFitParam1iFitParam2 = false;
			bool bFitParam1szFitParam1 = false;
			bool bFitParam1szFitParam2 = false;
			bool bFitParam1fFitParam1 = false;
			bool bFitParam1fFitParam2 = false;
			bool bFitParam1bFitParam1 = false;
			bool bFitParam1bFitParam2 = false;

			string szcFitParam1iFitParam1 = "";
			string szcFitParam1iFitParam2 = "";
			string szcFitParam1szFitParam1 = "";
			string szcFitParam1szFitParam2 = "";
			string szcFitParam1fFitParam1 = "";
			string szcFitParam1fFitParam2 = "";
			string szcFitParam1bFitParam1 = "";
			string szcFitParam1bFitParam2 = "";

			// First pass over the options: three keywords switch on error columns, the four
			// fit-statistic columns and the polynomial columns.
			for(int i = 0;i < arrayResultSpectrumProperties.Length;i ++)
			{
				switch(arrayResultSpectrumProperties[i])
				{
					case "FitErrors":
						bIncludeErrors = true;
						break;
					
					case "FitAdditionalResults":
						bIncludeAdditionalDetails = true;
						break;

					case "FitPolynomial":
						// The "FitPolynomial" keyword enables both the polynomial header columns
						// and the polynomial data columns.
						bPreviousFitResultHeader = true;
						break;
					
					default:
						break;

				} // switch

				// An entry containing a bracket tag selects one of eight target fields. The header
				// label is the text before '[' minus one more character, so "Temperature
				// [fFitParam1]" gives "Temperature". With several entries for one tag, the last
				// one sets the label.
				if(arrayResultSpectrumProperties[i].IndexOf("[iFitParam1]") != -1)
				{
					bFitParam1iFitParam1 = true;
					szcFitParam1iFitParam1 = arrayResultSpectrumProperties[i].Substring(0, arrayResultSpectrumProperties[i].IndexOf('[') - 1);
				}
				if(arrayResultSpectrumProperties[i].IndexOf("[iFitParam2]") != -1)
				{
					bFitParam1iFitParam2 = true;
					szcFitParam1iFitParam2 = arrayResultSpectrumProperties[i].Substring(0, arrayResultSpectrumProperties[i].IndexOf('[') - 1);
				}
				if(arrayResultSpectrumProperties[i].IndexOf("[szFitParam1]") != -1)
				{
					bFitParam1szFitParam1 = true;
					szcFitParam1szFitParam1 = arrayResultSpectrumProperties[i].Substring(0, arrayResultSpectrumProperties[i].IndexOf('[') - 1);
				}
				if(arrayResultSpectrumProperties[i].IndexOf("[szFitParam2]") != -1)
				{
					bFitParam1szFitParam2 = true;
					szcFitParam1szFitParam2 = arrayResultSpectrumProperties[i].Substring(0, arrayResultSpectrumProperties[i].IndexOf('[') - 1);
				}
				if(arrayResultSpectrumProperties[i].IndexOf("[fFitParam1]") != -1)
				{
					bFitParam1fFitParam1 = true;
					szcFitParam1fFitParam1 = arrayResultSpectrumProperties[i].Substring(0, arrayResultSpectrumProperties[i].IndexOf('[') - 1);
				}
				if(arrayResultSpectrumProperties[i].IndexOf("[fFitParam2]") != -1)
				{
					bFitParam1fFitParam2 = true;
					szcFitParam1fFitParam2 = arrayResultSpectrumProperties[i].Substring(0, arrayResultSpectrumProperties[i].IndexOf('[') - 1);
				}
				if(arrayResultSpectrumProperties[i].IndexOf("[bFitParam1]") != -1)
				{
					bFitParam1bFitParam1 = true;
					szcFitParam1bFitParam1 = arrayResultSpectrumProperties[i].Substring(0, arrayResultSpectrumProperties[i].IndexOf('[') - 1);
				}
				if(arrayResultSpectrumProperties[i].IndexOf("[bFitParam2]") != -1)
				{
					bFitParam1bFitParam2 = true;
					szcFitParam1bFitParam2 = arrayResultSpectrumProperties[i].Substring(0, arrayResultSpectrumProperties[i].IndexOf('[') - 1);
				}
			}
			try
			{
				// AppendText creates the file if it does not exist and positions writes at its
				// end.
				sw = File.AppendText(szFileName);
				StringBuilder sb = new StringBuilder();
				// The header is written only into an empty file. Later calls append data rows
				// whose columns follow the current settings, not the header already in the file.
				if(sw.BaseStream.Length <= 0)
				{
					if(bExtendedResultHeader)
					{
						sb.Append("; ");
						sb.Append("DOASIS Fit Result File");
						sw.WriteLine(sb.ToString());
						sb = new StringBuilder();

						sb.Append("; ");
						sb.Append("Date and Time of Creation: ");
						sb.Append(DateTime.Now);
						sw.WriteLine(sb.ToString());
						sb = new StringBuilder();

						DoasCore.Utils.ConfigurationFactory.CreateConfiguration(typeof(DoasCore.Spectra.Spectrum).Assembly);
						// The version printed is the Major.Minor.Build of the assembly containing
						// Spectrum.
						System.Version v = typeof(DoasCore.Spectra.Spectrum).Assembly.GetName().Version;
						string szVersion = v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString();

						sb.Append("; ");
						sb.Append("DOASIS Version: ");
						sb.Append(szVersion);
						sw.WriteLine(sb.ToString());
						sb = new StringBuilder();

						sb.Append("; ");
						sb.Append("Fit Scenario File Name: ");
						sb.Append(this.sCurrentFitScenarioFileName);
						sw.WriteLine(sb.ToString());
						sb = new StringBuilder();
					
						// An empty "; " line separates the user comment from the lines above.
						sw.WriteLine("; ");
						sb.Append("; ");
						sb.Append(this.UserComment);
						sw.WriteLine(sb.ToString());
						sb = new StringBuilder();
					}
					// Per reference: coefficient, shift and squeeze, each followed by its error
					// when "FitErrors" is set. Two references with errors give 12 columns, without
					// errors 6.
					for(int i = 0;i < ReferencesInfo.Length;i ++)
					{
						DoasFitReferenceInfo dfriItem = ReferencesInfo[i]; 
						if(i > 0) sb.Append("\t");
						sb.Append("Fit Coefficient (");
						sb.Append(dfriItem.ObjectKey);
						sb.Append(")");
						if(bIncludeErrors)
						{
							sb.Append("\tFit Coefficient Error (");
							sb.Append(dfriItem.ObjectKey);
							sb.Append(")");
						}
						sb.Append("\tShift (");
						sb.Append(dfriItem.ObjectKey);
						sb.Append(")");
						if(bIncludeErrors)
						{
							sb.Append("\tShift Error (");
							sb.Append(dfriItem.ObjectKey);
							sb.Append(")");
						}
						sb.Append("\tSqueeze (");
						sb.Append(dfriItem.ObjectKey);
						sb.Append(")");
						if(bIncludeErrors)
						{
							sb.Append("\tSqueeze Error (");
							sb.Append(dfriItem.ObjectKey);
							sb.Append(")");
						}
					} // for(int i = 0;i < ReferencesInfo.Length;i ++)
					if(bIncludeAdditionalDetails)
					{
						// Four statistics columns in this fixed order; the data row writes its
						// values in the same order.
						sb.Append("\tChi Square\tDelta\tRMS\tFitSteps");
					} // if(bIncludeAdditionalDetails)
					if(bPreviousFitResultHeader)
					{
						if(Polynomial != null && Polynomial.Order >= 0)
						{
							// Order + 1 coefficient columns per polynomial: order 2 gives 3
							// columns, or 6 with errors.
							for(int i = 0;i <= Polynomial.Order;i ++)
							{
								sb.Append("\tPoly. Coeff. ");
								sb.Append(i.ToString());
								if(bIncludeErrors)
								{
									sb.Append("\tPoly. Coeff. Error ");
									sb.Append(i.ToString());
								}
							} // for(int i = 0;i <= Polynomial.Order;i ++)
						} // if(Polynomial != null && Polynomial.Order >= 0)
						if(OffsetPolynomial != null && OffsetPolynomial.Order >= 0)
						{
							for(int i = 0;i <= OffsetPolynomial.Order;i ++)
							{
								sb.Append("\tAdd. Poly. Coeff. ");
								sb.Append(i.ToString());
								if(bIncludeErrors)
								{
									sb.Append("\tAdd. Poly. Coeff. Error ");
									sb.Append(i.ToString());
								}
							} // for(int i = 0;i <= OffsetPolynomial.Order;i ++)
						} // if(OffsetPolynomial != null && OffsetPolynomial.Order >= 0)
					} // if(bPreviousFitResultHeader)

					// A property column appears only when the current target has a non-null value
					// under that name. Data rows apply the same test, so a target lacking a
					// property yields a shorter row.
					for(int i = 0;i < arrayResultSpectrumProperties.Length;i ++)
					{
						if(this.specTarget.Properties[arrayResultSpectrumProperties[i]] != null)
						{
							sb.Append("\t");
							sb.Append(arrayResultSpectrumProperties[i]);
						}
					}
					if(bFitParam1iFitParam1)
					{
						sb.Append("\t" + szcFitParam1iFitParam1);
					} // if(bFitParam1iFitParam1)
					if(bFitParam1iFitParam2)
					{
						sb.Append("\t" + szcFitParam1iFitParam2);
					} // if(bFitParam1iFitParam2)
					if(bFitParam1szFitParam1)
					{
						sb.Append("\t" + szcFitParam1szFitParam1);
					} // if(bFitParam1szFitParam1)
					if(bFitParam1szFitParam2)
					{
						sb.Append("\t" + szcFitParam1szFitParam2);
					} // if(bFitParam1szFitParam2)
					if(bFitParam1fFitParam1)
					{
						sb.Append("\t" + szcFitParam1fFitParam1);
					} // if(bFitParam1fFitParam1)
					if(bFitParam1fFitParam2)
					{
						sb.Append("\t" + szcFitParam1fFitParam2);
					} // if(bFitParam1fFitParam2)
					if(bFitParam1bFitParam1)
					{
						sb.Append("\t" + szcFitParam1bFitParam1);
					} // if(bFitParam1bFitParam1)
					if(bFitParam1bFitParam2)
					{
						sb.Append("\t" + szcFitParam1bFitParam2);
					} // if(bFitParam1bFitParam2)
					sw.WriteLine(sb.ToString());
				} // if(first)

				// The data row mirrors the header section by section, so both must change
				// together.
				sb = new StringBuilder();
				for(int i = 0;i < ReferencesInfo.Length;i ++)
				{
					DoasFitReferenceInfo dfriItem = ReferencesInfo[i]; 
					if(i > 0) sb.Append("\t");
					// "g5" formatting gives at most five significant digits: 1234567 becomes
					// 1.2346E+06.
					sb.Append(dfriItem.FitCoefficient.ToString(szOutputFormat));
					if(bIncludeErrors)
					{
						sb.Append("\t");
						sb.Append(dfriItem.FitCoefficientError.ToString(szOutputFormat));
					}
					sb.Append("\t");
					sb.Append(dfriItem.Shift.ToString(szOutputFormat));
					if(bIncludeErrors)
					{
						sb.Append("\t");
						sb.Append(dfriItem.ShiftError.ToString(szOutputFormat));
					}
					sb.Append("\t");
					sb.Append(dfriItem.Squeeze.ToString(szOutputFormat));
					if(bIncludeErrors)
					{
						sb.Append("\t");
						sb.Append(dfriItem.SqueezeError.ToString(szOutputFormat));
					}
				} // for(int i = 0;i < ReferencesInfo.Length;i ++)
				if(bIncludeAdditionalDetails)
				{
					// The residual is wrapped in a new DOASVector. Its Delta and Deviation results
					// fill the Delta and RMS columns, and ChiSquare and FitSteps come from sfFit.
					DOASVector aVector = new DOASVector(this.Residual);
					sb.Append("\t");
					sb.Append(ChiSquare.ToString(szOutputFormat));
					sb.Append("\t");
					sb.Append(aVector.Delta().ToString(szOutputFormat));
					sb.Append("\t");
					sb.Append(aVector.Deviation().ToString(szOutputFormat));
					sb.Append("\t");
					sb.Append(FitSteps);
				}
				if(bPreviousFitResultHeader)
				{
					if(Polynomial != null && Polynomial.Order >= 0)
					{
						for(int i = 0;i <= Polynomial.Order;i ++)
						{
							sb.Append("\t");
							sb.Append(Polynomial.GetCoefficient(i).ToString(szOutputFormat));
							if(bIncludeErrors) 
							{
								sb.Append("\t");
								sb.Append(Polynomial.GetCoefficientError(i).ToString(szOutputFormat));
							}
						}
					} // if(Polynomial != null)
					if(OffsetPolynomial != null && OffsetPolynomial.Order >= 0)
					{
						for(int i = 0;i <= OffsetPolynomial.Order;i ++)
						{
							sb.Append("\t");
							sb.Append(OffsetPolynomial.GetCoefficient(i).ToString(szOutputFormat));
							if(bIncludeErrors) 
							{
								sb.Append("\t");
								sb.Append(OffsetPolynomial.GetCoefficientError(i).ToString(szOutputFormat));
							}
						}
					} // if(OffsetPolynomial != null)
				}
				for(int i = 0;i < arrayResultSpectrumProperties.Length;i ++)
				{
					if(this.specTarget.Properties[arrayResultSpectrumProperties[i]] != null)
					{
						sb.Append("\t");
						// Double and float property values use the same g5 format as the fit
						// values; anything else is written with its own ToString.
						if(
							this.specTarget.Properties[arrayResultSpectrumProperties[i]] is double || 
							this.specTarget.Properties[arrayResultSpectrumProperties[i]] is float)
						{
							sb.Append(Convert.ToDouble(this.specTarget.Properties[arrayResultSpectrumProperties[i]]).ToString(szOutputFormat));
						}
						else
						{
							sb.Append(this.specTarget.Properties[arrayResultSpectrumProperties[i]].ToString());
						}

					}
				}

				// The tagged target fields are written with plain ToString, not the g5 format.
				if(bFitParam1iFitParam1)
				{
					sb.Append("\t" + specTarget.iFitParam1.ToString());
				} // if(bFitParam1iFitParam1)
				if(bFitParam1iFitParam2)
				{
					sb.Append("\t" + specTarget.iFitParam2.ToString());
				} // if(bFitParam1iFitParam2)
				if(bFitParam1szFitParam1)
				{
					sb.Append("\t" + specTarget.szFitParam1);
				} // if(bFitParam1szFitParam1)
				if(bFitParam1szFitParam2)
				{
					sb.Append("\t" + specTarget.szFitParam2);
				} // if(bFitParam1szFitParam2)
				if(bFitParam1fFitParam1)
				{
					sb.Append("\t" + specTarget.fFitParam1.ToString());
				} // if(bFitParam1fFitParam1)
				if(bFitParam1fFitParam2)
				{
					sb.Append("\t" + specTarget.fFitParam2.ToString());
				} // if(bFitParam1fFitParam2)
				if(bFitParam1bFitParam1)
				{
					sb.Append("\t" + specTarget.bFitParam1.ToString());
				} // if(bFitParam1bFitParam1)
				if(bFitParam1bFitParam2)
				{
					sb.Append("\t" + specTarget.bFitParam2.ToString());
				} // if(bFitParam1bFitParam2)
				// The data row goes out in one WriteLine at the end, so an exception while
				// building it leaves no partial data row, though a header may already have been
				// written.
				sw.WriteLine(sb.ToString());
				
				bResult = true;
			} // try
			catch(Exception e)
			{
				// Errors are not rethrown here; the message goes to ErrorText and the caller gets
				// false. The writer is closed in either case.
				szErrorText = e.Message;
				bResult = false;
			}
			finally
			{
				if(sw != null) sw.Close();
			}
			return bResult;
		} // AppendResultToFile

		/// <summary>
		/// Charts on the linear intensity scale.
		/// </summary>
		public void PrepareFitResultSpectrum(ISpectrum specFitRes)
		{
			PrepareFitResultSpectrum(specFitRes, Scale.Intensity);
		}

		/// <summary>
		/// Fills specFitRes from the target and the last fit: the fit curve as an overlay, then
		/// multi-charts for the residual, the polynomial, the offset polynomial and each reference.
		/// Events stay suspended until everything is added.
		/// </summary>
		public void PrepareFitResultSpectrum(ISpectrum specFitRes, Scale displayScale)
		{
			specFitRes.SuspendEvents();

			DoasFit df = this;

			
			const string szPolyDescr = "Polynomial";
			const string szPolyOverlayDescr = ".Polynomial";
			const string szOffsetPolyDescr = "Offset Polynomial";
			const string szOffsetPolyOverlayDescr = ".Offset Polynomial";
			
			// Earlier charts and overlays are removed, so repeated calls do not pile up.
			specFitRes.RemoveAllMultiCharts();
			specFitRes.RemoveAllOverlays();

			df.TargetSpectrum.Copy(specFitRes, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);

			if(bFitUsedChannels)
				specFitRes.IsWavelengthValid = false;
			// The math marker is switched off while the data is transformed and restored right
			// after.
			bool bLastMarker = specFitRes.EnableMathMarker;
			specFitRes.EnableMathMarker = false;
			// The data is converted only when the requested scale differs from how the target was
			// prepared: an unlogged target is exponentiated for Intensity, a logged one is logged
			// for OpticalDensity. Any other scale throws.
			switch(displayScale)
			{
				case Scale.Intensity:
					if(! df.LogTargetSpectrum)
						SpecMath.Exp(specFitRes);
					specFitRes.ChartYAxisLabel = "Intensity [lin]";
					break;
				case Scale.OpticalDensity:
					if(df.LogTargetSpectrum)
						SpecMath.Log(specFitRes);
					specFitRes.ChartYAxisLabel = "Intensity [log]";
					break;
				default:
					throw(new Exception("Unsupported display scale!"));
			}
			specFitRes.EnableMathMarker = bLastMarker;

			// Start with the widest inverted bounds and tighten them over all fit ranges. Ranges
			// 100–300 and 400–600 on 1024 channels give 100 and 600; with no ranges, the bounds
			// stay at NChannel − 1 and 0.
			int iChannelMin = df.TargetSpectrum.NChannel - 1;
			int iChannelMax = 0;
			specFitRes.FitRanges.Clear();
			foreach(Range rangeFit in df.TargetSpectrum.FitRanges)
			{
				specFitRes.FitRanges.Add(new Range(rangeFit));
				iChannelMin = System.Math.Min(iChannelMin, rangeFit.LimitLow);
				iChannelMax = System.Math.Max(iChannelMax, rangeFit.LimitHigh);
			}
			specFitRes.MinChannel = iChannelMin;
			specFitRes.MaxChannel = iChannelMax;

			Vector aWavelengths = specFitRes.Wavelength.ToVector();
			
			Vector aMeasurement = specFitRes.Intensity.ToVector();

			Vector aSimulation = new Vector();
			aSimulation.Size = df.TargetSpectrum.NChannel;
			// The model is evaluated at every channel's wavelength, not only inside the fit
			// ranges.
			df.ResultSpectrum.GetValues(aWavelengths, aSimulation);

			Spectrum specFitResult = new Spectrum();
			specFitResult.SuspendEvents();
			specFitResult.ObjectKey = ".Fit Result";
			specFitRes.Copy(specFitResult, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);
			specFitResult.Intensity = new DoasCore.Utils.MonitoredArrayDouble(aSimulation);
			specFitResult.FitRanges = specFitRes.FitRanges;
			bLastMarker = specFitResult.EnableMathMarker;
			specFitResult.EnableMathMarker = false;
			switch(displayScale)
			{
				case Scale.Intensity:
					// The model is on the log scale, so it is exponentiated only for the Intensity
					// scale.
					SpecMath.Exp(specFitResult);
					break;
				case Scale.OpticalDensity:
					break;
			}
			specFitResult.EnableMathMarker = bLastMarker;
			specFitResult.ResumeEvents();
			specFitRes.AddOverlay(specFitResult);
			
			((Spectrum)df.TargetSpectrum).GetValues(aWavelengths, aMeasurement);
			
			aMeasurement.Sub(aSimulation);
			
			// The residual chart is fetched from Specbar by name and carries the log label under
			// both scales.
			ISpectrum specOverlay = Specbar.GetSpectrum("Fit Residual");
			specOverlay.SuspendEvents();
			specFitRes.Copy(specOverlay, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);
			specOverlay.Intensity = new DoasCore.Utils.MonitoredArrayDouble(aMeasurement);
			
			specOverlay.FitRanges = specFitRes.FitRanges; 
			bLastMarker = specOverlay.EnableMathMarker;
			specOverlay.EnableMathMarker = false;
			specOverlay.EnableMathMarker = bLastMarker;
			switch(displayScale)
			{
				case Scale.Intensity:
					specOverlay.ChartYAxisLabel = "Intensity [log]";
					break;
				case Scale.OpticalDensity:
					specOverlay.ChartYAxisLabel = "Intensity [log]";
					break;
			}
			specOverlay.MinChannel = iChannelMin;
			specOverlay.MaxChannel = iChannelMax;
			specOverlay.ResumeEvents();
			specFitRes.AddMultiChart(specOverlay);
			
			if(df.Polynomial != null && df.Polynomial.Order >= 0)
			{
				// The multiplicative polynomial is evaluated over all wavelengths and
				// exponentiated for the Intensity scale. It is added as a "Polynomial" chart with
				// a ".Polynomial" overlay.
				Vector aPolynomial = new Vector();
				aPolynomial.Size = aWavelengths.Size;
				df.Polynomial.GetValues(aWavelengths, aPolynomial);

				ISpectrum specPolynomial = Specbar.GetSpectrum("Fit Polynomial");
				specPolynomial.SuspendEvents();
				specFitRes.Copy(specPolynomial, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);
				specPolynomial.Intensity = new DoasCore.Utils.MonitoredArrayDouble(aPolynomial);

				specPolynomial.FitRanges = specFitRes.FitRanges; 
				bLastMarker = specPolynomial.EnableMathMarker;
				specPolynomial.EnableMathMarker = false;
				switch(displayScale)
				{
					case Scale.Intensity:
						SpecMath.Exp(specPolynomial);
						specPolynomial.ChartYAxisLabel = "Intensity [lin]";
						break;
					case Scale.OpticalDensity:
						specPolynomial.ChartYAxisLabel = "Intensity [log]";
						break;
				}
				specPolynomial.EnableMathMarker = bLastMarker;
				specPolynomial.MinChannel = iChannelMin;
				specPolynomial.MaxChannel = iChannelMax;
				specPolynomial.ResumeEvents();

				specOverlay = new Spectrum();
				specOverlay.SuspendEvents();
				specOverlay.ObjectKey = szPolyOverlayDescr;
				specFitRes.Copy(specOverlay, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);
				specOverlay.Intensity = new DoasCore.Utils.MonitoredArrayDouble(aPolynomial);
				specOverlay.FitRanges = specFitRes.FitRanges; 
				bLastMarker = specOverlay.EnableMathMarker;
				specOverlay.EnableMathMarker = false;
				switch(displayScale)
				{
					case Scale.Intensity:
						SpecMath.Exp(specOverlay);
						break;
					case Scale.OpticalDensity:
						break;
				}
				specOverlay.EnableMathMarker = bLastMarker;
				specOverlay.ResumeEvents();

				ISpectrum specChart = new Spectrum();
				specChart.SuspendEvents();
				specChart.ObjectKey = szPolyDescr;
				specFitRes.Copy(specChart, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);
				specChart.AddOverlay(specOverlay);
				specChart.FitRanges = specFitRes.FitRanges; 
				specChart.MinChannel = iChannelMin;
				specChart.MaxChannel = iChannelMax;
				specChart.ResumeEvents();
				specFitRes.AddMultiChart(specChart);
			}

			if(df.OffsetPolynomial != null && df.OffsetPolynomial.Order >= 0)
			{
				DOASVector vectorAdditional = new DOASVector();
				vectorAdditional.Size = aWavelengths.Size;
				// The offset polynomial is evaluated over all wavelengths and then converted step
				// by step. Divided by the measured value, minus 1, times −1, then logged: p = 0.2
				// with m = 1.0 gives 0.2, −0.8, 0.8 and finally ln 0.8 ≈ −0.223.
				df.OffsetPolynomial.GetValues(aWavelengths, vectorAdditional);

				DOASVector vectorMeasured = new DOASVector(specFitRes.Intensity.ToVector());
				// convert m to ln(m')
				vectorAdditional.DivSimple(vectorMeasured);
				vectorAdditional.Sub(1.0);
				vectorAdditional.Mul(-1.0);
				vectorAdditional.Log();

				ISpectrum specOverlay1 = Specbar.GetSpectrum("Fit Offset Polynomial");
				specOverlay1.SuspendEvents();
				specFitRes.Copy(specOverlay1, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);
				specOverlay1.Intensity = new DoasCore.Utils.MonitoredArrayDouble(vectorAdditional);

				specOverlay1.FitRanges = specFitRes.FitRanges; 
				bLastMarker = specOverlay1.EnableMathMarker;
				specOverlay1.EnableMathMarker = false;
				specOverlay1.EnableMathMarker = bLastMarker;

				specOverlay1.ChartYAxisLabel = "Intensity [log]";
				specOverlay1.MinChannel = iChannelMin;
				specOverlay1.MaxChannel = iChannelMax;
				specOverlay1.ResumeEvents();

				ISpectrum specOverlay2 = new Spectrum();
				specOverlay2.ObjectKey = szOffsetPolyOverlayDescr;
				specOverlay2.SuspendEvents();
				specFitRes.Copy(specOverlay2, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);
				specOverlay2.Intensity = new DoasCore.Utils.MonitoredArrayDouble(vectorAdditional);
				specOverlay2.FitRanges = specFitRes.FitRanges; 
				bLastMarker = specOverlay2.EnableMathMarker;
				specOverlay2.EnableMathMarker = false;
				specOverlay2.EnableMathMarker = bLastMarker;
				specOverlay2.ResumeEvents();

				// aMeasurement holds the residual at this point, so the chart shows the converted
				// offset plus residual, with the offset curve alone as its overlay.
				vectorAdditional.Add(aMeasurement);
				ISpectrum specChart = new Spectrum();
				specChart.SuspendEvents();
				specChart.ObjectKey = szOffsetPolyDescr;
				specFitRes.Copy(specChart, SpectrumCopyMode.SpectralDataOneDimensional | SpectrumCopyMode.PropertiesDataPreserveName);
				specChart.Intensity = new DoasCore.Utils.MonitoredArrayDouble(vectorAdditional);
				specChart.FitRanges = specFitRes.FitRanges; 
				specChart.AddOverlay(specOverlay2);
				specChart.ChartYAxisLabel = "Intensity [log]";
				specChart.MinChannel = iChannelMin;
				specChart.MaxChannel = iChannelMax;
				specChart.ResumeEvents();
				specFitRes.AddMultiChart(specChart);
			}
			
			Vector aReferenceSum = new Vector();
			aReferenceSum.Size = aWavelengths.Size;
			// For each reference, its fitted contribution is evaluated into the shared aSimulation
			// buffer and charted alone as "Fit " plus its key.
			foreach(DoasFitReferenceInfo dfriItem in df.ReferencesInfo)
			{
				Spectrum specReference = (Spectrum)dfriItem.ReferenceSpectrum;
				specReference.GetValues(aWavelengths, aSimulation);

				specOverlay = Specbar.GetSpectrum("Fit " + specReference.ObjectKey);
				specOverlay.SuspendEvents();
				specReference.Copy(specOverlay, SpectrumCopyMode.PropertiesDataPreserveName);
				specOverlay.Intensity = new DoasCore.Utils.MonitoredArrayDouble(aSimulation);
				specOverlay.Wavelength = new DoasCore.Utils.MonitoredArrayDouble(aWavelengths);
				if(!specFitRes.IsWavelengthValid) 
					specOverlay.IsWavelengthValid = false;

				specOverlay.FitRanges = specFitRes.FitRanges; 
				specOverlay.ChartYAxisLabel = "Intensity [log]";
				specOverlay.MinChannel = iChannelMin;
				specOverlay.MaxChannel = iChannelMax;
				specOverlay.ResumeEvents();

				ISpectrum specOverlay1 = new Spectrum();
				specOverlay1.SuspendEvents();
				specOverlay1.ObjectKey = "." + specReference.ObjectKey;
				specReference.Copy(specOverlay1, SpectrumCopyMode.PropertiesDataPreserveName);
				specOverlay1.Intensity = new DoasCore.Utils.MonitoredArrayDouble(aSimulation);
				specOverlay1.Wavelength = new DoasCore.Utils.MonitoredArrayDouble(aWavelengths);
				if(!specFitRes.IsWavelengthValid) 
					specOverlay1.IsWavelengthValid = false;

				specOverlay1.FitRanges = specFitRes.FitRanges; 
				specOverlay1.ResumeEvents();

				// Each reference's chart shows its contribution plus the residual, overlaid with
				// the contribution alone.
				aReferenceSum.Copy(aSimulation);
				aReferenceSum.Add(aMeasurement);

				specFitResult = new Spectrum();
				specFitResult.SuspendEvents();
				// The coefficient in the chart name uses four significant digits, so 1234.56 shows
				// as "1235".
				specFitResult.ObjectKey = specReference.ObjectKey + " [c: " + specReference.Coefficient.ToString("g4") + "]";
				specReference.Copy(specFitResult, SpectrumCopyMode.PropertiesDataPreserveName);
				specFitResult.Intensity = new DoasCore.Utils.MonitoredArrayDouble(aReferenceSum);
				specFitResult.Wavelength = new DoasCore.Utils.MonitoredArrayDouble(aWavelengths);
				if(!specFitRes.IsWavelengthValid) 
					specFitResult.IsWavelengthValid = false;
				specFitResult.FitRanges = specFitRes.FitRanges; 

				specFitResult.AddOverlay(specOverlay1);

				specFitResult.ChartYAxisLabel = "Intensity [log]";
				specFitResult.MinChannel = iChannelMin;
				specFitResult.MaxChannel = iChannelMax;
				specFitResult.ResumeEvents();
				specFitRes.AddMultiChart(specFitResult);
			}
			specFitRes.ResumeEvents();
		} // PrepareFitResultSpectrum()

		#endregion // Public Methods

		#region Properties

		/// <summary>
		/// Static, so every instance writes result files with the same five-significant-digit
		/// format.
		/// </summary>
		protected static string szOutputFormat = "g5";

		/// <summary>
		/// Specifies the spectrum properties and output options written to the result file.
		/// </summary>
		public string[] ResultSpectrumProperties
		{
			get
			{
				return arrayResultSpectrumProperties;
			}
			set
			{
				// The array is stored as given, not copied.
				arrayResultSpectrumProperties = value;
			}
		} // ResultSpectrumProperties

		/// <summary>
		/// The fit ranges applied to the target spectrum. Setting copies the ranges given.
		/// </summary>
		public DoasCore.Utils.IMonitoredArray FitRanges
		{
			get
			{
				return maFitRanges;
			}
			set
			{
				// A null value is ignored and the current ranges stay. Otherwise each range is
				// copied into this object's own array, so later edits to the source do not reach
				// the scenario.
				if(value == null) return;
				if(maFitRanges == null) maFitRanges = new DoasCore.Utils.MonitoredArray();
				maFitRanges.Clear();
				foreach(Range rItem in value)
					maFitRanges.Add(new Range(rItem));
			}
		} // FitRanges

		public bool NormalizeReferences
		{
			get
			{
				return bNormalizeReferences;
			}
			set
			{
				bNormalizeReferences = value;
			}
		} // NormalizeReferences

		public DoasFitReferenceInfo this[int iIndex]
		{
			get
			{
				// Out-of-range indices return null instead of throwing.
				if(iIndex < 0 || iIndex >= ReferencesInfo.Length) return null;
				return (DoasFitReferenceInfo)ReferencesInfo[iIndex];
			}
		} // []

		public DoasFitReferenceInfo this[string szObjectKey]
		{
			get
			{
				for(int i = 0;i < ReferencesInfo.Length;i ++)
				{
					// Returns the first record with an equal key, or null if none matches.
					if(ReferencesInfo[i].ObjectKey == szObjectKey) return (DoasFitReferenceInfo)ReferencesInfo[i];
				}
				return null;
			}
		} // []

		#endregion // Properties

		#region Utilities for Fit Visualization

		/// <summary>
		/// Fits pfFunction to the spectrum between MathLow and MathHigh and returns a copy holding
		/// the fitted curve, or null when Minimize fails. On success the fitted parameters remain
		/// in pfFunction for the caller.
		/// </summary>
		private static DoasCore.Spectra.ISpectrum FunctionFit(DoasCore.Spectra.ISpectrum specData, ParamFunction pfFunction)
		{
			int iLow = specData.MathLow;
			int iHigh = specData.MathHigh;
			Vector aMeasured = specData.Intensity.ToVector();
			Vector aWavelengths = specData.Wavelength.ToVector();

			// The measured intensities are interpolated by a cubic spline over the wavelengths,
			// and the metric compares that spline with the function.
			CubicSplineFunction csfMeasured = new CubicSplineFunction(aWavelengths, aMeasured);
			StandardMetricFunction smfDist = new StandardMetricFunction(csfMeasured, pfFunction);
			StandardFit sfFunctionFit = new StandardFit(smfDist);

			sfFunctionFit.MaxFitSteps = 500;
			// MathLow 10 and MathHigh 20 select 11 wavelengths as the fit range.
			sfFunctionFit.FitRange = aWavelengths.SubVector(iLow, iHigh - iLow  + 1);

			// prepare minimizing
			sfFunctionFit.PrepareMinimize();

			// do minimizing
			if(!sfFunctionFit.Minimize()) 
			{
				return null;
			}

			// finally free unused memory
			sfFunctionFit.FinishMinimize();

			ISpectrum specResult = new Spectrum();
			specResult.SuspendEvents();
			specData.Copy(specResult);

			// Outside the math range the curve is held constant at the end values: channels below
			// MathLow get f at MathLow, channels above MathHigh get f at MathHigh.
			double fLow = pfFunction.GetValue(aWavelengths[iLow]);
			double fHigh = pfFunction.GetValue(aWavelengths[iHigh]);
			for(int i = 0;i < iLow;i ++)
			{
				specResult.Intensity[i] = fLow;
			}
			for(int i = iHigh + 1;i < specResult.NChannel;i ++)
			{
				specResult.Intensity[i] = fHigh;
			}
			for(int i = iLow;i <= iHigh;i ++)
			{
				specResult.Intensity[i] = pfFunction.GetValue(aWavelengths[i]);
			}

			specResult.ResumeEvents();
			return specResult;
		}

		public static DoasCore.Spectra.ISpectrum PolynomialFit(DoasCore.Spectra.ISpectrum specData, int iOrder)
		{
			// A negative order means no polynomial, so null is returned without fitting.
			if(iOrder < 0) return null;

			PolynomialFunction pfPoly = new PolynomialFunction(iOrder);

			DoasCore.Spectra.ISpectrum specResult = FunctionFit(specData, pfPoly);
			if(specResult != null)
			{
				Console.WriteLine("Polynomial Fit");
				Console.WriteLine("--------------");
				for(int i = 0;i <= iOrder;i ++)
				{
					// Coefficients and errors are stored as properties named by index; order 2
					// gives PolyFitCoeff0 to PolyFitCoeff2 and the matching error entries.
					specResult.Properties["PolyFitCoeff" + i] = pfPoly.GetCoefficient(i);
					specResult.Properties["PolyFitCoeffError" + i] = pfPoly.GetCoefficientError(i);
					Console.WriteLine("Coeff. " + i + ": " + pfPoly.GetCoefficient(i).ToString("g5") + " (+/- " + pfPoly.GetCoefficientError(i).ToString("g5") + ")"); 
				}
				Console.WriteLine("");
			}

			return specResult;
		}
		
		public static DoasCore.Spectra.ISpectrum GaussFit(DoasCore.Spectra.ISpectrum specData)
		{
			int iChannel;

			double fCenterWL = 0;
			double fMaxIntensity = double.MinValue;

			// The start center is the wavelength of the largest intensity in the math range. The
			// <= test makes the last channel win among equal maxima.
			for(iChannel = specData.MathLow;iChannel <= specData.MathHigh;iChannel ++)
			{
				if(fMaxIntensity <= specData.Intensity[iChannel]) 
				{
					fMaxIntensity = specData.Intensity[iChannel];
					fCenterWL = specData.Wavelength[iChannel];
				}
			}

			GaussFunction gfGauss = new GaussFunction(false);
			gfGauss.Center = fCenterWL;
			// The width starts at 1.0 in wavelength units before the fit adjusts it.
			gfGauss.Sigma = 1.0;

			DoasCore.Spectra.ISpectrum specResult = FunctionFit(specData, gfGauss);
			if(specResult != null)
			{
				// The fitted center becomes the marker of both the result and the input spectrum.
				specResult.MarkerWavelength = gfGauss.Center;
				specData.MarkerWavelength = gfGauss.Center;

				specResult.Properties["GaussFitCenter"] = gfGauss.Center;
				specResult.Properties["GaussFitCenterError"] = gfGauss.CenterError;
				specResult.Properties["GaussFitSigma"] = gfGauss.Sigma;
				specResult.Properties["GaussFitSigmaError"] = gfGauss.SigmaError;
				specResult.Properties["GaussFitFWHM"] = gfGauss.FWHM;
				specResult.Properties["GaussFitFWHMError"] = gfGauss.FWHMError;
				specResult.Properties["GaussFitScale"] = gfGauss.Scale;
				specResult.Properties["GaussFitScaleError"] = gfGauss.ScaleError;
				Console.WriteLine("Gauss Fit");
				Console.WriteLine("---------");
				Console.WriteLine("Center: " + gfGauss.Center.ToString("g5") + " (+/- " + gfGauss.CenterError.ToString("g5") + ")"); 
				Console.WriteLine("Sigma: " + gfGauss.Sigma.ToString("g5") + " (+/- " + gfGauss.SigmaError.ToString("g5") + ")"); 
				Console.WriteLine("FWHM: " + gfGauss.FWHM.ToString("g5") + " (+/- " + gfGauss.FWHMError.ToString("g5") + ")"); 
				Console.WriteLine("Scale: " + gfGauss.Scale.ToString("g5") + " (+/- " + gfGauss.ScaleError.ToString("g5") + ")"); 
				Console.WriteLine("");
			}

			return specResult;
		}

		#endregion // Utilities for Fit Visualization

		#region Result File Header Options
					 
		public bool ExtendedResultHeader{get{return bExtendedResultHeader;}set{bExtendedResultHeader=value;}}
		public string UserComment{get{return sUserComment;}set{sUserComment=value;}}
		/// <summary>
		/// Read-only; only Save and Open set it.
		/// </summary>
		public string CurrentFitScenarioFileName{get{return sCurrentFitScenarioFileName;}}
	
		#endregion

		/// <summary>
		/// Integer values are explicit because mtModel is stored in scenario files. Standard fits
		/// the model to the target directly; IntensityFitting fits exp(model) plus the offset
		/// polynomial to the exponentiated target.
		/// </summary>
		public enum ModelType : int
		{
			Standard = 0,
			IntensityFitting = 1,
		}
	} // DoasFit
} // Namespace
