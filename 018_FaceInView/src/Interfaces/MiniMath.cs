/*
 * Small integer helpers for midpoints and rounded percentages.
 */
using System;

namespace Interfaces
{
    public class MiniMath
    {
        public static int MidPoint(int a, int b)
        {
            // Integer division truncates, so MidPoint(3, 6) gives 4.
            return (a + b) / 2;
        }

        public static int CalcPercent(int val, int range)
        {
            // Decimal division keeps the fraction before rounding, so CalcPercent(1, 3) gives 33;
            // a zero range throws.
            return (int)Math.Round((decimal)val / (decimal)range * 100);
        }
    }
}
