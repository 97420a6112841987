/*
 * Resolves the type names a formatter reads into runtime types, dropping version details from
 * names of this assembly so they still match, and refusing any type outside an allowed set.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace DoasCore.IO
{
    public class VersionIndependentBinder : System.Runtime.Serialization.SerializationBinder
    {
        protected string asmName = typeof(VersionIndependentBinder).Assembly.GetName().Name;

        public override Type BindToType(string assemblyName, string typeName)
        {
            // A name made of asmName followed by its version and culture fields is cut to the part
            // before its first comma; names of other assemblies keep their full form.
            if (assemblyName.IndexOf(',') > 0 && assemblyName.StartsWith(asmName))
                assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(','));

            // Type.GetType returns null for a name it cannot resolve; that null is refused below.
            Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

            // Spectrum and fit scenario files hold the program's own types, plain values and the
            // delegates of the change events; any other type in a file is refused.
            Type element = type;
            // Arrays are judged by their innermost element type, so int[][] is checked as int.
            while (element != null && element.HasElementType)
                element = element.GetElementType();
            if (element == null || (element.Assembly != typeof(VersionIndependentBinder).Assembly
                && !element.IsPrimitive && element != typeof(string) && element != typeof(decimal)
                && element != typeof(DateTime) && element != typeof(TimeSpan)
                && !(element.Assembly == typeof(object).Assembly
                    && (element.FullName.StartsWith("System.DelegateSerializationHolder")
                        || element.FullName == "System.Reflection.MemberInfoSerializationHolder"))))
                throw new SerializationException("The type " + typeName + " is not read from this file.");
            return type;
        }
    }
}
