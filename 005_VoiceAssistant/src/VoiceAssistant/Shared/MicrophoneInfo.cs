/*
 * Plain data record for one microphone device, listed in the diagnostic record's input section.
 */
namespace VoiceAssistant.Shared
{
  public class MicrophoneInfo
  {
    public string Id { get; set; } 
    public string FriendlyName { get; set; } 
    public bool IsDefault { get; set; }
    public bool IsBluetooth { get; set; }
    public string PhysicalDeviceInstanceId { get; set; }

    public MicrophoneInfo() { }
  }
}
