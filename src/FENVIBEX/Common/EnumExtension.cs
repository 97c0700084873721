/*
 * Returns the text of an enum value's DescriptionAttribute, found by reflecting on the enum field
 * named by the value, or the value's plain name when that field has no such attribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace FENVIBEX.Common
{
    public static class EnumExtension
    {
        public static string GetDescription(this Enum value)
        {
            DescriptionAttribute attribute = Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
