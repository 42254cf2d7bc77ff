using System;

namespace MathServer
{
    static class NavigatorFactory
    {
        public static NavigationMode GetNavigationMode(Element e) {
            if (e == null) {
                throw new Exception("Null Element passed to GetNavigationMode.");
            }

            // If the equation has only one subequation, there's a chance we want to navigate
            // that subequation rather than the whole equation.  In such a case, assess the 
            // type of the only element to determine how the equation should be navigated.
            //
            // If the equation has less or more than one subequation, we always navigate
            // the whole equation.
            if (e.childCount == 1) {
                if (e[0].type == ElementType.Stack) {
                    return NavigationMode.Stack;
                }

                if (e[0].type == ElementType.LongDivision) {
                    return NavigationMode.LongDivision;
                }

                if (e[0].type == ElementType.Table) {
                    return NavigationMode.Table;
                }
            }

            return NavigationMode.Equation;
        }

        public static INavigator GetNavigator(Element e) {
            NavigationMode mode = GetNavigationMode(e);

            switch (mode) {
                case NavigationMode.Stack:
                    return new StackNavigator(e);

                case NavigationMode.LongDivision:
                    return new LongDivisionNavigator(e);

                case NavigationMode.Table:
                    return new TableNavigator(e[0]);
            }

            return new EquationNavigator(e);
        }
    }
}
