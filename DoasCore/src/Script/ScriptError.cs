using System;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace DoasCore.Script
{
    /// <summary>
    /// This class describes an error that occured during script parsing and execution.
    /// </summary>
    [Serializable]
    public class ScriptError
    {
        private string szFile;
        private string szText;
        private string szSource;
        /// <summary>
        /// -1 marks an unset line, column or number; ToString prints only values of zero or above.
        /// </summary>
        private int    iLine=-1;
        private int    iColumn=-1;
        private int    iNumber=-1;
        private string szStackTrace;
        private string szDescription;

        /// <summary>
        /// Creates a new error description.
        /// </summary>
        public ScriptError()
        {
        }

        /// <summary>
        /// Creates a new error description.
        /// </summary>
        /// <param name="ceError">The compiler error this will be copied from.</param>
        public ScriptError(CompilerError ceError)
        {
            // Line and column are copied as they are; Number keeps -1 because a compiler error
            // number is text, not an int.
            this.iColumn    = ceError.Column;
            this.szFile     = ceError.FileName;
            this.iLine      = ceError.Line;
            // The compiler error number is appended in parentheses to the message, e.g. ";
            // expected (CS1002)".
            this.szText     = ceError.ErrorText+" ("+ceError.ErrorNumber+")";
        }

        /// <summary>
        /// Gets or sets the line this error is occuring at. This value is -1 if non is specified.
        /// </summary>
        public int Line 
        {
            get { return this.iLine; }
            set { this.iLine = value; }
        }

        /// <summary>
        /// Gets or sets the file this error is occuring in. This value is null if non is specified.
        /// </summary>
        public string File 
        {
            get { return this.szFile; }
            set { this.szFile = value; }
        }

        /// <summary>
        /// Gets or sets the column this error is occuring at. This value is -1 if non is specified.
        /// </summary>
        public int Column 
        {
            get { return this.iColumn; }
            set { this.iColumn = value; }
        }

        /// <summary>
        /// Gets or sets the text message of this error. This value is null if non is specified.
        /// </summary>
        public string Message 
        {
            get { return this.szText; }
            set { this.szText = value; }
        }

        /// <summary>
        /// Gets or sets the error code of this error. This value is -1 if non is specified.
        /// </summary>
        public int Number 
        {
            get { return this.iNumber; }
            set { this.iNumber = value; }
        }

        /// <summary>
        /// Gets or sets the name of the error source. This value is null if non is specified.
        /// </summary>
        public string Source 
        {
            get { return this.szSource; }
            set { this.szSource = value; }
        }

        /// <summary>
        /// Gets or sets the stack trace of this error. This value is null if non is specified.
        /// </summary>
        public string StackTrace 
        {
            get { return this.szStackTrace; }
            set { this.szStackTrace = value; }
        }

        /// <summary>
        /// Gets or sets the error description of this error. This value is null if non is specified.
        /// </summary>
        public string Description 
        {
            get { return this.szDescription; }
            set { this.szDescription = value; }
        }

        /// <summary>
        /// Converts the error to a string.
        /// </summary>
        /// <returns>A string version of the error.</returns>
        public override string ToString()
        {
            // Each field that is set adds one line ending in a newline; an error with nothing set
            // yields an empty string.
            string szOut = "";

            if(this.szText != null) {
                szOut += "Error: "+this.szText+"\n";
            }

            // A zero line, column or number is printed; only negative values count as unset.
            if(this.iNumber >= 0) {
                szOut += "Number: "+this.iNumber.ToString()+"\n";
            }

            if(this.iLine >= 0) {
                szOut += "Line: "+this.iLine.ToString()+"\n";
            }

            if(this.iColumn >= 0) {
                szOut += "Column: "+this.iColumn.ToString()+"\n";
            }

            if(this.szFile != null) {
                szOut += "File: "+this.szFile+"\n";
            }

            // The stack trace follows its heading on its own line, since it usually spans several
            // lines.
            if(this.szStackTrace != null) {
                szOut += "Stack Trace:\n"+this.szStackTrace+"\n";
            }

            if(this.szDescription != null) {
                szOut += "Description: "+this.szDescription+"\n";
            }

            return szOut;
        }
    }
}
