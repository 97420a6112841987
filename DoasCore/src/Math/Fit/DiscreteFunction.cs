using System;

namespace DoasCore.Math.Fit
{
	/// <summary>
	/// A function given by measured points (x, y); between the points it is interpolated
	/// linearly, outside them it keeps the value of the nearest point. It has no parameters.
	/// </summary>
	[Serializable]
	public class DiscreteFunction : ParamFunction
	{
		public DiscreteFunction(Vector vXValues, Vector vYValues)
			: base(vXValues, vYValues)
		{
		}

		public override double GetValue(double fXValue)
		{
			// a measured point gives its own value, whatever the order of the points
			for (int k = 0; k < mXData.Size; k++)
				if (mXData[k] == fXValue)
					return mYData[k];
			int i = Segment(fXValue);
			if (i < 0)
				return mYData.Size > 0 ? mYData[0] : 0.0;
			if (i >= mXData.Size - 1)
				return mYData[mYData.Size - 1];
			return mYData[i] + (mYData[i + 1] - mYData[i]) / (mXData[i + 1] - mXData[i]) * (fXValue - mXData[i]);
		}

		public override double GetSlope(double fXValue)
		{
			int i = Segment(fXValue);
			if (i < 0 || i >= mXData.Size - 1)
				return 0.0;
			return (mYData[i + 1] - mYData[i]) / (mXData[i + 1] - mXData[i]);
		}

		public override double GetLinearBasisFunction(double fXValue, int iParamID, bool bFixedID)
		{
			return 0.0;
		}

		// index of the last point at or below x in the ascending x data, -1 below all points
		private int Segment(double fXValue)
		{
			int i = -1;
			while (i + 1 < mXData.Size && mXData[i + 1] <= fXValue)
				i++;
			return i;
		}
	}
}
