using System.Text.Json.Serialization;

namespace UserAccountsUI
{
    [JsonSerializable(typeof(Loaded))]
    [JsonSerializable(typeof(SignInDialog.HeightRequest))]
    [JsonSerializable(typeof(SignInDialog.HeightResponse))]
    [JsonSerializable(typeof(SignInReminderDialog.DialogInfo))]
    internal sealed partial class UserAccountsJsonContext : JsonSerializerContext
    {
    }
}
