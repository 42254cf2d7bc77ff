// Stand-in piece of the VoiceAssistantTypeLib interop assembly. The repo's typelib files are NoPIA-embedded copies:
// each type carries [TypeIdentifier]. Built as the one shared interop assembly, a type marked with
// System.Runtime.InteropServices.TypeIdentifierAttribute is a "local type" that the compiler hides from the projects
// that reference it (006, 011, tests). Inside namespace VoiceAssistantTypeLib this attribute is found first and
// only records the type library identity, so the types stay visible.
namespace VoiceAssistantTypeLib
{
    using System;

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Delegate, Inherited = false)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute() { }

        public TypeIdentifierAttribute(string scope, string identifier)
        {
            Scope = scope;
            Identifier = identifier;
        }

        public string Scope { get; }

        public string Identifier { get; }
    }
}
