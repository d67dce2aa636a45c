using Workforce.LorlaTor.Validation;
using Workforce.LorlaTor.Validation.Validator;
using Workforce.Views.Core;
using Xunit;

namespace Views.Tests
{
    public class MessageSourceTests
    {
        [Theory]
        [InlineData("MaximumValidator", "maximum is {0}")]
        [InlineData("MinimumValidator", "minimum is {0}")]
        [InlineData("RangeValidator", "range is {0} to {1}")]
        [InlineData("StringValidatorExact", "is exactly {0}")]
        [InlineData("StringValidatorMaximum", "is {0} {1}.")]
        [InlineData("StringValidatorMinimum", "is {0} {1}")]
        [InlineData("StringValidatorRange", "is {0} to {1}")]
        public void ReadsEachStringOfTheResourceTable(string key, string text)
        {
            Assert.Equal(text, new MessageSource().GetMessage(key));
        }

        [Fact]
        public void UnknownKeyGivesNull()
        {
            Assert.Null(new MessageSource().GetMessage("NoSuchMessage"));
        }

        [Fact]
        public void ValidatorErrorsReadAsFilledInMessages()
        {
            var source = new MessageSource();

            var range = new Validatable<int>(12);
            new RangeValidator<int>(1, 10).Validate(range);
            Assert.Equal("range is 1 to 10", range.Errors[0].GetErrorMessage(source));

            var maximum = new Validatable<decimal>(7.5m);
            new MaximumValidator<decimal>(5m).Validate(maximum);
            Assert.Equal("maximum is 5", maximum.Errors[0].GetErrorMessage(source));
        }
    }
}
