using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace ixvevo.OBVIZA.VELLANEX.Helper
{
    /// <summary>
    /// Shows an enum value as the text of its [Description] (or [LocalizedDescription]); a value
    /// without one shows its name.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                DescriptionAttribute description = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
                if (description != null)
                {
                    return description.Description;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
