using System;
using System.Linq;
using System.Windows ;
using System.Windows.Data ;
using System.Globalization ;
using System.Windows.Controls;
namespace DataGridBinding
{
    public class ObjectConvert : IMultiValueConverter
    {
        public static Object ConverterObject;
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // Returns a new array holding every bound value, in the same order as the
            // MultiBinding's child bindings.
            return values.ToArray();
        }
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
