namespace AccessibleUIFramework.Helpers
{
  /// <summary>
  /// An enumeration to name the values from the the Windows Registry 
  /// HighContrast.Theme key.
  /// </summary>
  public enum HighContrastTheme
  {
    /// <summary>
    /// No high contrast theme.
    /// </summary>
    None = -1,

    /// <summary>
    /// The <c>"High Contrast #1"</c> high contrast theme.
    /// </summary>
    HighContrast1 = 0,

    /// <summary>
    /// The <c>"High Contrast #2"</c> high contrast theme.
    /// </summary>
    HighContrast2 = 1,

    /// <summary>
    /// The <c>"High Contrast Black"</c> high contrast theme.
    /// </summary>
    Black = 2,

    /// <summary>
    /// The <c>"High Contrast White"</c> high contrast theme.
    /// </summary>
    White = 3
  }
}
