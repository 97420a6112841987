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
            // Only names that start with this assembly's simple name and carry a version, culture
            // or key after a comma are cut to the simple name, so data written by another build of
            // this assembly still resolves. Other assembly names pass through unchanged.
            if (assemblyName.IndexOf(',') > 0 && assemblyName.StartsWith(asmName))
                assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(','));

            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

        }
    }
}
