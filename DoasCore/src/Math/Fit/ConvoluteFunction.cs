using System;

using DoasCore.HMI;
using DoasCore.Math;
using DoasCore.Math.Fit;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// Convolution of a function with a kernel function.
	/// </summary>
	[Serializable()]
	public class ConvoluteFunction : MultiOperandFunction
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public ConvoluteFunction()
		{
		}

		/// <summary>
		/// Constructs a convolution of two functions
		/// </summary>
		/// <param name="pfSource">Function</param>
		/// <param name="pfKernel">Kernel</param>
		public ConvoluteFunction(ParamFunction pfSource, ParamFunction pfKernel)
		{
			// Each setter rebuilds the operand list with the function first and the kernel second.
			Function  = pfSource;
			Kernel    = pfKernel;
		}

		protected ParamFunction pfKernel;
		protected ParamFunction pfFunc;

		public virtual ParamFunction Kernel
		{
			get
			{
				return pfKernel;
			}
			set
			{
				// Remove last two operands
				//
				RemoveAllOperands();
				AddOperand(pfFunc);
				AddOperand(value);

				pfKernel = value;
			}
		}

		public virtual ParamFunction Function
		{
			get
			{
				return pfFunc;
			}
			set
			{
				// Replace all operands
				//
				RemoveAllOperands();
				AddOperand(value);
				AddOperand(pfKernel);

				pfFunc   = value;
			}
		}

		/// <summary>
		/// Point evaluation. It sums kernel(x_k) * f(x - x_k) over the kernel grid with no
		/// step-width weighting, unlike GetValues.
		/// </summary>
		public override double GetValue(double fXValue)
		{
			return Convolve(fXValue, pfFunc.GetValue);
		}

		/// <summary>
		/// Point slope, summed over the kernel grid the same way as GetValue.
		/// </summary>
		public override double GetSlope(double fXValue)
		{
			return Convolve(fXValue, pfFunc.GetSlope);
		}

		private double Convolve(double fXValue, Func<double, double> function)
		{
			Vector vKernel  = new Vector();
			double	fKernelPos = fXValue;

			// Sets the position before reading the X grid, because the kernel's grid may depend on
			// it.
			Kernel.ConvolutionPosition = fKernelPos;
			Vector vXKernel = Kernel.GetXData();

			vKernel.Size = vXKernel.Size;
			pfKernel.GetValues(vXKernel, vKernel);

			double fResult=0;

			for (int i=0; i<vXKernel.Size; i++)
			{
				fResult += vKernel[i] * function(fKernelPos - vXKernel[i]);
			}
			return fResult;
		}

		/// <summary>
		/// This function has no linear parameters, so every basis function is zero.
		/// </summary>
		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			return 0.0;
		}

		/// <summary>
		/// Convolves at each X in vXValues and writes the results into vYTargetVector, which is
		/// resized to match. A progress bar is shown and can be cancelled.
		/// </summary>
		public override Vector GetValues(Vector vXValues, Vector vYTargetVector)
		{
			vYTargetVector.Size = vXValues.Size;

			StatisticVector vXKernel = new StatisticVector();
			StatisticVector vKernel  = new StatisticVector();
			Vector vFunc    = new Vector();
			Vector vXTemp   = new Vector();

			// Get the function's base X grid.
			// This is used to limit the convolution's X grid 
			// to those channels that affect the convoluted result.
			//
			Vector vXFunc = pfFunc.GetXData();

			// Create progress bar (output provided directly to uerinterface object 
			// since this operation is expected to take a long time)
			//
			ProgressBar pbarConvolution = new ProgressBar();
			pbarConvolution.Text = "Convolute...";
			pbarConvolution.Minimum = 0;
			pbarConvolution.Maximum = vXValues.Size;

			//
			// Loop for every convolution spot
			//
			for (int j=0; j<vXValues.Size; j++)
			{
				// Get the kernel position and the kernel's base X grid.
				// and use it to limit the convolution's X grid 
				// to those channels that affect the convoluted result.
				//
				double fKernelPos  = vXValues[j];
				Kernel.ConvolutionPosition = fKernelPos;
				Vector vXKernelOrg = Kernel.GetXData();

				double fKernelEnd         = vXKernelOrg[0];
				double fKernelStart       = vXKernelOrg[vXKernelOrg.Size-1];
				// Finds the function channels covered by the kernel when it is centred at
				// fKernelPos. A search miss falls back to the ends of the function grid.
				int    iFirstChIgnoreKernel = vXFunc.FindIndex(fKernelPos + fKernelEnd, Vector.EIndexConditions.LESSEQUAL);
				if (iFirstChIgnoreKernel<0)
				{
					iFirstChIgnoreKernel = 0;
				}

				int    iLastChIgnoreKernel  = vXFunc.FindIndex(fKernelPos + fKernelStart, Vector.EIndexConditions.GREATEREQUAL);
				if (iLastChIgnoreKernel<0)
				{
					iLastChIgnoreKernel = vXFunc.Size -1;
				}

				Vector vXKernelLimited       = vXFunc.SubVector(iFirstChIgnoreKernel, iLastChIgnoreKernel-iFirstChIgnoreKernel+1);
				// If the function grid is coarser than the kernel over this span, the kernel's own
				// grid is used. Otherwise the function grid is used, shifted to be relative to the
				// kernel position.
				if (vXKernelLimited.Size < vXKernelOrg.Size)
				{
					vXKernel.Copy(vXKernelOrg);
				}
				else
				{
					vXKernel.Copy(vXKernelLimited);
					vXKernel.Sub(fKernelPos);
				}

				// Get the kernel data
				//
				vKernel.Size = vXKernel.Size;
				pfKernel.GetValues(vXKernel, vKernel);

				// Get function data for every convolution step 
				// by reversing and moving the X grid for each convolution position.
				//
				vXTemp.Copy(vXKernel);
				vXTemp.Mul(-1);
				vXTemp.Add(fKernelPos);
				vXTemp.Reverse();

				vFunc.Size = vXTemp.Size;
				pfFunc.GetValues(vXTemp, vFunc);

				// Get X axis stepping
				//
				vXKernel.ForwardDiff();

				//
				// Calculate the convoluted value
				//
				double fConvoluted=0;
				int j1=0;
				int j2=vXKernel.Size-1;

				while (j1<vXKernel.Size)
				{
					fConvoluted+=vKernel[j1] * vFunc[j2] * vXKernel[j1];
					j1++;
					j2--;
				}

				vYTargetVector[j]=fConvoluted;

				// On cancel, the values from j onward keep whatever the target vector held before.
				if (pbarConvolution.CancelPressed)
				{
					pbarConvolution.Dispose();
					return vYTargetVector;
				}

				// Step the progress bar
				//
				pbarConvolution.PerformStep();
			}

			pbarConvolution.Dispose();
			return vYTargetVector;
		}
	}
}
