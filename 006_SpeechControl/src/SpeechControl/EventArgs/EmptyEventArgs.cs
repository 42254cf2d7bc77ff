#pragma warning disable CA1001 // Types that own disposable fields should be disposable
#pragma warning disable CA1034 // Nested types should not be visible
namespace SpeechControl.EventArgs;

/// <summary>
/// Provides a base event args type to represent information relevant for an event that has no associated event args. 
/// </summary>
/// <remarks>Not to be confused with the Empty event arg singleton.</remarks>
public class EmptyEventArgs : System.EventArgs, VoiceAssistantTypeLib.IEventArgs
{
    /// <summary>
    /// Initializes a new empty event args instance.
    /// </summary>
    public EmptyEventArgs()
        : base()
    {
    }
}
#pragma warning restore CA1034 // Nested types should not be visible
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
