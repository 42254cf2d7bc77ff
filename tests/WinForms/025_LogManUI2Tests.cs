/*
 * Checks LevelData lookups by numeric value: 3 gives the name Warning, 5 gives Verbose, and 9 and
 * 0 give null.
 */
using LogManUI2;
using SyraRex;
using Xunit;

namespace WinFormsTests
{
    public class P025LogManUI2Tests
    {
        [Fact]
        public void LevelsAreLookedUpByValue()
        {
            Assert.Equal("Warning", LevelData.NameOf(3));
            Assert.Null(LevelData.NameOf(9));
            Assert.Equal(TraceEventLevel.Verbose, LevelData.FromValue(5));
            Assert.Null(LevelData.FromValue(0));
        }
    }
}
