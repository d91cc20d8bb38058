using System;
using System.ComponentModel;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// Such as Enum helper.
    /// </summary>
    public class EnumHelper
    {
        /// <summary>
        /// Gets the enum description
        /// </summary>
        /// <param name="enumValue">Value of the enum.</param>
        /// <returns>Enum Description</returns>
        public static string GetEnumDescription(Enum enumValue)
        {
            string value = enumValue.ToString();
            // Throws NullReferenceException for values with no named field, such as combined flags
            // or undefined numbers.
            object[] objs = enumValue.GetType().GetField(value).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objs == null || objs.Length == 0)
            {
                // With no Description attribute, the member name is returned.
                return value;
            }

            DescriptionAttribute da = (DescriptionAttribute)objs[0];
            return da.Description;
        }
    }
}
