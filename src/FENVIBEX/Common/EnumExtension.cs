/*
 * Returns an enum value's DescriptionAttribute text. It reads the attribute by reflection from the
 * field with the value's name and falls back to that name.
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
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute attribute = Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) as DescriptionAttribute;

            return (attribute == null) ? value.ToString() : attribute.Description;
        }
    }

}
