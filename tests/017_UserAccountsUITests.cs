using System.Text.Json;
using UserAccountsUI;
using Xunit;

namespace Tests
{
    /// <summary>The Loaded message that the sign-in page posts to SignInDialog once it has its size. The other page-height
    /// messages are types nested in the WPF window, and the sizing rules are the window's own: neither loads without WPF.</summary>
    public class Part_017_UserAccountsUITests
    {
        [Fact]
        public void LoadedMessageGivesTheTitleAndSizeOfThePage()
        {
            var loaded = JsonSerializer.Deserialize("{\"Name\":\"Loaded\",\"Title\":\"Sign In\",\"Width\":420,\"Height\":640.5}",
                UserAccountsJsonContext.Default.Loaded);

            // IsValid is what separates a Loaded message from the window's other page messages.
            Assert.True(loaded.IsValid);
            Assert.Equal("Sign In", loaded.Title);
            Assert.Equal(420, loaded.Width);
            // Height may be fractional.
            Assert.Equal(640.5, loaded.Height);
        }

        [Fact]
        public void OtherPageMessagesAreNotLoaded()
        {
            // A different Name, or none at all, is not a Loaded message.
            Assert.False(JsonSerializer.Deserialize("{\"Name\":\"RequestHeight\",\"ReportedHeight\":600}", UserAccountsJsonContext.Default.Loaded).IsValid);
            Assert.False(JsonSerializer.Deserialize("{}", UserAccountsJsonContext.Default.Loaded).IsValid);
        }
    }
}
