/*
 * Declares an assembly-level attribute that carries one string value, set through a constructor
 * and readable but not settable from outside.
 */
using System;

namespace VideoShared
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyLANLATROInternalVersionAttribute : Attribute
    {
        public string Value { get; private set; }

        public AssemblyLANLATROInternalVersionAttribute()
            : this("")
        {
        }
        public AssemblyLANLATROInternalVersionAttribute(string value)
        {
            Value = value;
        }
    }
}
