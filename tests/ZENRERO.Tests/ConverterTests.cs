/*
 * Calls the not-boolean converter through the Forms converter interface, checking that Convert
 * negates true, turns null into true, and that ConvertBack restores true.
 */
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
        [InlineData(null, true)]
        public void ConvertNegatesBoolAndTakesOtherInputAsFalse(object value, bool expected)
        {
            // Given null, Convert treats it like false and returns true.
            Assert.Equal(expected, converter.Convert(value, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void ConvertBackUndoesConvert()
        {
            object converted = converter.Convert(true, typeof(bool), null, CultureInfo.InvariantCulture);
            // Convert turns true into false, and ConvertBack must return true again.
            Assert.Equal(true, converter.ConvertBack(converted, typeof(bool), null, CultureInfo.InvariantCulture));
        }
    }
}
