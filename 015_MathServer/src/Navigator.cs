using System.Collections;
using System.Collections.Generic;

namespace MathServer
{
    #region Delegates

    public delegate void ModeChangedHandler(int newMode);

    public delegate void NavigationTextHandler(string navigationText);

    #endregion Delegates

    #region enums

    /// <summary>
    /// Navigation modes
    /// </summary>
    public enum NavigationMode
    {
        Error,

        Equation,

        Stack,

        LongDivision,

        Table
    }

    #endregion enums

    #region Interfaces

    /// <summary>
    /// Defines common Navigator interface.
    /// </summary>
    public interface INavigator
    {
        /// <summary>
        /// Get the navigation mode
        /// </summary>
        NavigationMode mode { get; }

        /// <summary>
        /// Gets the current element.
        /// </summary>
        Element currentElement { get; }

        /// <summary>
        /// Gets the context element
        /// </summary>
        Element contextElement { get; }

        /// <summary>
        /// Moves focus up one focusable elements.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool Up();

        /// <summary>
        /// Moves focus down one focusable elements.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool Down();

        /// <summary>
        /// Moves focus right one focusable elements.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool Right();

        /// <summary>
        /// Moves focus left one focusable elements.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool Left();

        /// <summary>
        /// Moves focus several focusable elements up.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool JumpUp();

        /// <summary>
        /// Moves focus several focusable elements.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool JumpDown();

        /// <summary>
        /// Moves focus several focusable elements right.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool JumpRight();

        /// <summary>
        /// Moves focus several focusable elements left.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool JumpLeft();

        /// <summary>
        /// Moves focus to beginning of stack row if in stack.
        /// Moves focus to beginning of row if in equation
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool Home();

        /// <summary>
        /// Moves focus to end of stack row if in stack.
        /// Moves focus to end of row if in equation
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool End();

        /// <summary>
        /// Moves focus to first focusabled element in the
        /// row or column if in a stack.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool First();

        /// <summary>
        /// Moves focus to last focusable element in the
        /// row or column if in a stack.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool Last();

        /// <summary>
        /// Moves focus to next section if in an equation with sections
        /// Moves focus to next group if in an stack with groups
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool NextSection();

        /// <summary>
        /// Moves focus to prior section if in an equation with sections
        /// Moves focus to prior group if in an stack with groups
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool PriorSection();

        /// <summary>
        /// Moves into subordinate navigator.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool Enter();

        /// <summary>
        /// Moves out of current navigator.
        /// </summary>
        /// <returns>rc - true = focus changed</returns>
        bool Leave();

        /// <summary>
        /// Backtracks to a focusable element.
        /// </summary>
        /// <param name="e">Element to go to</param>
        bool JumpToElement(Element e);
    }

    #endregion Interfaces
}
