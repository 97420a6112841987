/*
 * Computes a rotational Raman spectrum from a measured spectrum, and from it a Ring spectrum. The
 * private vector routine sums, for rotational levels i from 0 to iJMax-1 and for two species,
 * shifted copies of the input. Each copy is moved to new wavelengths and weighted by a
 * temperature-dependent population factor. It is then spread onto the original channel grid by
 * linear sharing between neighbouring channels. The public ISpectrum overloads check the
 * wavelength, call the vector routine and wrap the result. The defaults are fTemp 250, iJMax 30,
 * fMixing 0.8 and fSZA 90.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DoasCore.Spectra;
using DoasCore.Math.Fit;
using DoasCore.Utils;

namespace DoasCore.Math
{
	public class Scattering
	{
		const double RAD_DEG = 0.017453292519943295;
		const double NC_C = 299792458;
		const double NC_H = 6.6260755E-34;
		const double NC_Kb = 1.380658E-23;
		const int GASE = 2;
		const double DEPOL_RAY = 0.035;
		const double DEPOL_RAM = 0.8571428571428571;
		/// <summary>
		/// Equals NC_H*NC_C/NC_Kb.
		/// </summary>
		const double HC_K = 0.014387686603333909;
		const double CALIBRATE_SIGMA = 4.1746160062972756E-19;

		public Scattering()
		{
		}

		// New Ansatz
		static Vector CalcRamanSpectrum(Vector vWavelength, Vector vOrigSpec, double fTemp, int iJMax, double fMixing, double fSZA)
		{
			// The input must be non-empty and the two vectors the same length, otherwise null is
			// returned.
			if (vWavelength.Size<=0 || vOrigSpec.Size != vWavelength.Size)
				return null;
			Vector vResult	= new Vector(vWavelength.Size);

			double[]	fPolar	= {0.518, 1.35};	//	alpha'_rots
			double[]	fRotE	= {198.96, 143.77};	//	E_lot = h*c*Be;
			int[][]		iCof	= {new int[]{6,3}, new int[]{0,1}};
			int[]		iJ		= {1,0};

			Vector		vTmp	= new Vector(vWavelength.Size);
			// The spline maps wavelength to fractional channel index (0, 1, 2, ...). This lets a
			// shifted wavelength be located on the grid without searching.
			vTmp.Wedge(0.0, 1.0);

			CubicSplineFunction sTmp = new CubicSplineFunction();
			sTmp.SetData(vWavelength, vTmp);

			int			iNoWaveLength = vWavelength.Size;
			int			i, j, k;
			// There are four shifted entries per channel: two shifts for each of the GASE species.
			int			iWave	= 4 * iNoWaveLength;
			Vector		vInt	= new Vector(iWave);
			Vector		vMul	= new Vector(iWave);
			double		I;
			double		fCosSZA = System.Math.Cos(fSZA * RAD_DEG);
			double		fCosSZA2 = fCosSZA*fCosSZA;
			double		fRamanPhase = (1.8571428571428572 + 0.1428571428571429*fCosSZA2)/1.4285714285714286;
			double		fRayleighPhase = (1.035 + 0.965*fCosSZA2)/1.0175;
			// At fSZA 90 the cosine term is 0, so the ratio is 1.3/1.0172, about 1.278.
			double		fInvZenith = fRamanPhase/fRayleighPhase;
			double fIn, fWave;
			//	Shares:	a Raman and a Rayleigh part!
			double[]	fTemp0	= new double[2];
			// Species 0 gets fMixing as its share and species 1 gets the rest, 0.2 by default.
			fTemp0[0]	= fMixing; fTemp0[1] = 1.0 - fTemp0[0];
			double		fAnTemp;
			double[]	zu		= new double[2];
			// zo[k][0] holds the weight used for the current i. zo[k][1] holds the sum of both
			// coefficients, which the loop uses to alternate between them.
			double[][]	zo		= {new double[]{0,0}, new double[]{0,0} };

			for (k=0; k<GASE; k++)
			{
				zu[k] = (2.0*iJ[k]+1.0)*(2.0*iJ[k]+1.0)*fTemp /(2.0*fRotE[k]);
				fAnTemp = fPolar[k]*fTemp0[k]/zu[k];
				zo[k][0] = fAnTemp*iCof[k][0];
				zo[k][1] = fAnTemp*(iCof[k][0]+iCof[k][1]);
			}

			double[] fGr	= new double[4];
			double[] fGra	= new double[4];
			vResult.Zero();

			double dj1, dj2;
			int ll,m,n;
			for (i=0; i<iJMax; i++)
			{
				// At i=0, dj1 is 1.0 and dj2 is 0, so only the first shift of each species carries
				// intensity.
				dj1		=  1.1250 + 0.75*i -0.375/(2*i+3);
				dj2		= -0.3750 + 0.75*i -0.375/(2*i-1);
				// Boltzmann-type exponent; it is multiplied by fRotE[k] below.
				fIn		= -HC_K*i*(i+1.0)/fTemp;

				for (k=ll=m=0; k<GASE; k++)
				{
					fGr[m++]	= -fRotE[k]*(4.0*i+6.0)*1E-9;
					fGr[m++]	=  fRotE[k]*(4.0*i-2.0)*1E-9;
					I			=  zo[k][0]*System.Math.Exp(fIn*fRotE[k]);
					fGra[ll++]	=  I*dj1;
					fGra[ll++]	=  I*dj2;
					// one shift from here on
					zo[k][0]	=  zo[k][1]-zo[k][0];
				}

				// ll runs over all 4*n slots. Per channel the order is species 0 (two shifts),
				// then species 1, matching the order of fGr and fGra.
				for (j=ll=0; j<iNoWaveLength; j++)
				{
					m = n = 0;
					fWave = vWavelength[j];
					fIn		= CALIBRATE_SIGMA*vOrigSpec[j]*fInvZenith;
					for (k=2*GASE;k>0;k--)
					{
						// The wavelength becomes w/(1+w*g). A negative g moves the line to longer
						// wavelength.
						fWave	= vWavelength[j]/(1.0 + vWavelength[j]*fGr[m++]);
						// Warning: for highly divergent fGr, one run may deviate over two bins
						vInt[ll]= fWave;
						vMul[ll]= fIn*fGra[n++]/(fWave*fWave*fWave*fWave);
						ll++;
					}
				}

				for (j=0;j<iWave;j++)
				{
					dj1		= sTmp.GetValue(vInt[j]);
					dj2		= vMul[j];
					// The cast truncates. For an index of 3.25, 0.75 of the weight goes to channel
					// 3 and 0.25 to channel 4. Indices from n-1 upward and below 0 are dropped.
					m		= (int)dj1;
					if (m >= 0 && m < iNoWaveLength-1)
					{
						dj1 -= m;
						vResult[m]   += dj2*(1.0-dj1);
						vResult[m+1] += dj2*dj1;
					}
				}
			}
			return vResult;
		}

		/// <summary>
		/// Returns null when the spectrum has no valid wavelength axis.
		/// </summary>
		public static ISpectrum CalcRamanSpectrum(ISpectrum specOrig, double fTemp, int iJMax, double fMixing, double fSZA)	
		{
			if (!specOrig.IsWavelengthValid)
				return null;

			Vector vRing = CalcRamanSpectrum(specOrig.Wavelength.ToVector(), specOrig.Intensity.ToVector(), fTemp, iJMax, fMixing, fSZA);
			ISpectrum sResult = new Spectrum();
			sResult.NChannel = vRing.Size;
			sResult.Intensity.FromVector(vRing);
			// The result gets a new MonitoredArrayDouble built from the input's wavelengths.
			sResult.Wavelength = new MonitoredArrayDouble((System.Collections.ICollection)specOrig.Wavelength);
			return sResult;
		}
		public static ISpectrum CalcRamanSpectrum(ISpectrum specOrig, double fTemp, int iJMax, double fMixing)	
		{
			return CalcRamanSpectrum(specOrig, fTemp, iJMax, fMixing, 90);
		}
		public static ISpectrum CalcRamanSpectrum(ISpectrum specOrig, double fTemp, int iJMax)	
		{
			return CalcRamanSpectrum(specOrig, fTemp, iJMax, 0.8, 90);
		}
		public static ISpectrum CalcRamanSpectrum(ISpectrum specOrig, double fTemp)	
		{
			return CalcRamanSpectrum(specOrig, fTemp, 30, 0.8, 90);
		}
		public static ISpectrum CalcRamanSpectrum(ISpectrum specOrig)	
		{
			return CalcRamanSpectrum(specOrig, 250, 30, 0.8, 90);
		}

		/// <summary>
		/// Divides the spectrum by wavelength, computes its Raman spectrum, then divides by that
		/// same divided spectrum, so the result is a ratio.
		/// </summary>
		public static Vector CalcRingSpectrum(Vector vWavelength, Vector vOrigSpec, double fTemp, int iJMax, double fMixing, double fSZA)
		{
			if (vWavelength.Size<=0 || vWavelength.Size != vOrigSpec.Size)
				return null;

			Vector vTmp		=	new Vector(vWavelength.Size);
			vTmp.Copy(vOrigSpec);
			vTmp.DivSimpleSafe(vWavelength);

			Vector vRaman	=	CalcRamanSpectrum(vWavelength, vTmp, fTemp, iJMax, fMixing, fSZA);
			vRaman.DivSimpleSafe(vTmp);
			return vRaman;
		}

		public static ISpectrum CalcRingSpectrum(ISpectrum specOrig, double fTemp, int iJMax, double fMixing, double fSZA)	
		{
			if (!specOrig.IsWavelengthValid)
				return null;

			Vector vRing = CalcRingSpectrum(specOrig.Wavelength.ToVector(), specOrig.Intensity.ToVector(),fTemp, iJMax, fMixing, fSZA);
			ISpectrum sResult = new Spectrum();
			sResult.NChannel = vRing.Size;
			sResult.Intensity.FromVector(vRing);
			// Unlike the Raman overload, this assigns the input's wavelength object directly.
			sResult.Wavelength = specOrig.Wavelength;
			return sResult;
		}
		public static ISpectrum CalcRingSpectrum(ISpectrum specOrig, double fTemp, int iJMax, double fMixing)	
		{
			return CalcRingSpectrum(specOrig, fTemp, iJMax, fMixing, 90);
		}
		public static ISpectrum CalcRingSpectrum(ISpectrum specOrig, double fTemp, int iJMax)	
		{
			return CalcRingSpectrum(specOrig, fTemp, iJMax, 0.8, 90);
		}
		public static ISpectrum CalcRingSpectrum(ISpectrum specOrig, double fTemp)	
		{
			return CalcRingSpectrum(specOrig, fTemp, 30, 0.8, 90.0);
		}
		public static ISpectrum CalcRingSpectrum(ISpectrum specOrig)	
		{
			return CalcRingSpectrum(specOrig, 250, 30, 0.8, 90.0);
		}
	}
}
