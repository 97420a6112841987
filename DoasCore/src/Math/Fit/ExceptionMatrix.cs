using System;
using System.Runtime.Serialization;

namespace DoasCore.Math.Fit
{
	#region  Matrix Exception Classes

	/// <summary>A <see cref="MatrixSizeMismatchException"/> is thrown when the matrix dimensions do not match during throughout calculations.</summary>
	[Serializable]
	public class MatrixSizeMismatchException : System.Exception
	{
		public MatrixSizeMismatchException()
			: base("Matrix size mismatch!")
		{
		}
		/// <summary>
		/// The protected constructor lets the exception be rebuilt from serialized data, for
		/// example when it crosses an application domain boundary.
		/// </summary>
		protected MatrixSizeMismatchException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
	
	/// <summary>A <see cref="MatrixSolveFailedException"/> is thrown when matrix solve fails durring throughout calculations.</summary>
	[Serializable]
	public class MatrixSolveFailedException : System.Exception
	{
		public MatrixSolveFailedException()
			: base("Matrix solve failed!")
		{
		}
		protected MatrixSolveFailedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
	
	/// <summary>A <see cref="MatrixNotSquareException"/> is thrown when throughout matrix is not square and this is required.</summary>
	[Serializable]
	public class MatrixNotSquareException : System.Exception
	{
		public MatrixNotSquareException()
			: base("Matrix not square!")
		{
		}
		protected MatrixNotSquareException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

    /// <summary>A <see cref="MatrixSingularException"/> is thrown when throughout matrix is singular and no solve is possible.</summary>
	[Serializable]
	public class MatrixSingularException : System.Exception
	{
		public MatrixSingularException()
			: base("Matrix is singular!")
		{
		}
		protected MatrixSingularException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

    /// <summary>A <see cref="MatrixNotLUDecomposedException"/> is thrown when throughout matrix is not LU decomposed.</summary>
	[Serializable]
	public class MatrixNotLUDecomposedException : System.Exception
	{
		public MatrixNotLUDecomposedException()
			: base("Matrix is not LU decomposed!")
		{
		}
		protected MatrixNotLUDecomposedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>A <see cref="MatrixOperationNotAllowedException"/> is thrown when operation not allowed on matrix.</summary>
	[Serializable]
	public class MatrixOperationNotAllowedException : System.Exception
	{
		public MatrixOperationNotAllowedException()
			: base("Operation not allowed!")
		{
		}
		protected MatrixOperationNotAllowedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
	#endregion
}
