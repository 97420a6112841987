/*
 * A SumFunction whose operands are added and removed as references, so its value is the sum of all
 * references.
 */
using System;
using System.Drawing.Design;

namespace DoasCore.Math.Fit
{
    /// <summary>
    /// The class of SimpleDOAS function.
    /// </summary>
    [Serializable]
    public class SimpleDOASFunction : SumFunction
    {
        #region Constructor

        public SimpleDOASFunction()
            : base()
        {
            // empty
        }

        #endregion

        #region Misc Funcs

        /// <summary>
        /// The bool result of AddOperand is dropped.
        /// </summary>
        public virtual void AddReference( ParamFunction ipfRef )
        {
            AddOperand( ipfRef );
        }

        public virtual void RemoveReference ( ParamFunction ipfRef )
        {
            RemoveOperand( ipfRef );
        }

        #endregion
    };
}
