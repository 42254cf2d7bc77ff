namespace UserAccountsUI
{
    /// <summary>
    /// Only the JSON type that <see cref="UserAccountsJsonContext"/> names; the sign-in reminder window is not in
    /// this part, and nothing reads a member of its <see cref="DialogInfo"/>.
    /// </summary>
    internal partial class SignInReminderDialog
    {
        internal sealed class DialogInfo
        {
        }
    }
}
