/*
 * Assembly-level attribute holding one product code string; the parameterless form stores an empty
 * string, otherwise the given text is kept as passed.
 */
using System;

namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyProductCodeAttribute : Attribute
    {
        public string ProductCode { get; private set; }

        public AssemblyProductCodeAttribute() : this(string.Empty)
        { }

        public AssemblyProductCodeAttribute(string txt)
        {
            ProductCode = txt;
        }
    }
}
