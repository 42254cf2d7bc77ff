/*
 * Win32 interop types: the MSG message record, REGCLS class-registration flags and UI option
 * flags.
 */
using System.Runtime.CompilerServices;

internal struct MSG
{
    public nint hWnd;
    public uint message;
    public nint wParam;
    public nint lParam;
    public uint time;
    public POINT pt;
}

[System.Flags]
internal enum REGCLS : uint
{
    /// <summary>
    /// SINGLEUSE is zero, so only an equality test can detect it, never a bit test.
    /// </summary>
    SINGLEUSE = 0,
    MULTIPLEUSE = 1,
    MULTI_SEPARATE = 2,
    SUSPENDED = 4,
    SURROGATE = 8,
}

// Interop types

[System.Flags]
internal enum UIFlags
{
    None = 0,   // No flags
    NoAutoRestart = 1 << 0,
    NoSendFeedback = 1 << 1,
}
