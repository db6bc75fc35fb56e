/*
 * Checks that StringUtils.CheckFeatureKeyNum and AutoCallUtils.CharToDigButtons agree: codes with
 * # or * pass both, and a code with a letter that has no key fails both.
 */
using PC8824.Utils;
using Xunit;

namespace PC8824.Tests
{
    public class FeatureCodeTests
    {
        [Theory]
        [InlineData("F#1")]
        [InlineData("F2*")]
        public void AcceptsTheCodesOfTheFeatureList(string code)
        {
            Assert.True(StringUtils.CheckFeatureKeyNum(code));
            Assert.True(new AutoCallUtils().CharToDigButtons(code));
        }

        [Theory]
        [InlineData("F9a")]
        public void RefusesACodeWithACharacterThatHasNoKey(string code)
        {
            Assert.False(StringUtils.CheckFeatureKeyNum(code));
            Assert.False(new AutoCallUtils().CharToDigButtons(code));
        }

        [Fact]
        public void RefusesACodeLongerThanFourKeys()
        {
            // Five characters are refused; only the format check is asserted here.
            Assert.False(StringUtils.CheckFeatureKeyNum("F9911"));
        }
    }
}
