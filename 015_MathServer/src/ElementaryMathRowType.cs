/*
 * Names the role of a row in elementary arithmetic layouts, from addends and sums to carries.
 */
namespace MathServer
{
    public enum ElementaryMathRowType
    {
        Unknown,
        Addend,
        Sum,
        Minuend,
        Subtrahend,
        Difference,
        Factor,
        Product,
        Divisor,
        Dividend,
        DividendOperation,
        Quotient,
        Carries
    }
}
