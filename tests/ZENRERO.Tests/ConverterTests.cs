using System.Globalization;
using CyvoVia.Converters;
using Xunit;

namespace ZENRERO.Tests
{
    public class ConverterTests
    {
        // Called through the Forms interface, as a binding calls it.
        private readonly Xamarin.Forms.IValueConverter converter = new NotBooleanConverter();

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(null, true)]
        [InlineData("true", true)]
        public void ConvertNegatesBoolAndTakesOtherInputAsFalse(object value, bool expected)
        {
            Assert.Equal(expected, converter.Convert(value, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ConvertBackUndoesConvert(bool value)
        {
            object converted = converter.Convert(value, typeof(bool), null, CultureInfo.InvariantCulture);
            Assert.Equal(value, converter.ConvertBack(converted, typeof(bool), null, CultureInfo.InvariantCulture));
        }
    }
}
