/*
 * Marker attribute with no members, allowed only on properties.
 */
using System;

namespace UniversalAutomation
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SerializerIgnoreAttribute : Attribute
    {
    }
}
