// Stands in for MathCatDotNetAPI.Enums of the MathCAT .NET wrapper: the braille codes this stand-in writes.
namespace MathCatDotNetAPI.Enums
{
    public enum BrailleCode
    {
        Nemeth = 0,
        UEB = 1
    }
}
