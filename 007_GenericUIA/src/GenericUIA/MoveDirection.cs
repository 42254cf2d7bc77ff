namespace GenericUIA
{
    /// <summary>
    /// List of the numerous ways of moving in the UI.
    /// </summary>
    enum MoveDirection
    {
        Next, Previous, BeginningOf, EndOf
    }
}
