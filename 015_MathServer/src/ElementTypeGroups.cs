/*
 * Classifies elements by type through nested checks: a stack row is only StackRow, row-or-carries
 * adds StackCarries, and a valid stack child adds StackLine as well. A null element fails every
 * check.
 */
namespace MathServer
{

    static class ElementTypeGroups
    {

        public static bool IsStackRow(Element element)
        {
            if (element == null) 
            {
                return false;
            }
            switch (element.type)
            {
            case ElementType.StackRow:
                return true;
            default:
                return false;
            }
        }

        public static bool IsStackRowOrCarries(Element element)
        {
            if (element == null) 
            {
                return false;
            }
            switch (element.type)
            {
            case ElementType.StackCarries:
                return true;
            default:
                return IsStackRow(element);
            }
        }

        /// <summary>
        /// Each wider check defers to the narrower one in its default branch, so a type accepted by
        /// an inner check is also accepted by the outer ones.
        /// </summary>
        public static bool IsAnyValidStackChildType(Element element)
        {
            if (element == null) 
            {
                return false;
            }
            switch (element.type)
            {
            case ElementType.StackLine:
                return true;
            default:
                return IsStackRowOrCarries(element);
            }
        }
    }
}
