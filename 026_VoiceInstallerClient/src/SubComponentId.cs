/// <summary>The keyword bits of GetVoices' log subcomponents (bit 0 is the component's own).</summary>
enum SubComponentId
{
    VoiceInstaller = 1
}
