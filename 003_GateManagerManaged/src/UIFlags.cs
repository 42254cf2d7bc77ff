/*
 * UI option bit flags; DiagUIFlags defines only None.
 */
using System;

[Flags]
public enum DiagUIFlags : int
{
    None = 0,
}

[Flags]
public enum UIFlags : int
{
    None = 0,
    NoAutoRestart = 1,
    NoSendFeedback = 2,
}
