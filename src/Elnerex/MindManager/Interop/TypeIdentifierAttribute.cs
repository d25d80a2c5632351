using System;

namespace Elnerex.MindManager.Interop
{
    /// <summary>
    /// Takes the place of System.Runtime.InteropServices.TypeIdentifierAttribute for the types in
    /// this namespace. They are this assembly's own types, embedded from no interop assembly, and
    /// the compiler hides types marked with the framework's attribute from every other assembly,
    /// so a host or another add-in could not name or implement them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Delegate | AttributeTargets.Struct)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute()
        {
        }

        public TypeIdentifierAttribute(string scope, string identifier)
        {
        }
    }
}
