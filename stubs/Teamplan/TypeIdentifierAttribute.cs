// Stand-in for the host's automation API (Teamplan type library). The host's interfaces in
// src/Teamplan carry [TypeIdentifier], which marks a type embedded from a COM type library; here
// there is no type library, so this attribute, found first inside namespace Teamplan, stands in for
// it and the interfaces compile as plain managed types that managed classes implement.
using System;

namespace Teamplan
{
    [AttributeUsage(AttributeTargets.Interface)]
    internal sealed class TypeIdentifierAttribute : Attribute { }
}
