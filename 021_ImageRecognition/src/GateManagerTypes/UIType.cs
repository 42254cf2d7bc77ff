/*
 * Lists the UI kinds; None has value 0, so it is the enum's default value.
 */
namespace GateManagerTypes
{
    enum UIType
    {
        None,
        EarlyAdopterProgram,
        Diagnostics,
        Warning,
    }
}
