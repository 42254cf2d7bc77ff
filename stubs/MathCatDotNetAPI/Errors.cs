// Stands in for MathCatDotNetAPI.Errors of the MathCAT .NET wrapper: the error MathCAT reports.
using System;

namespace MathCatDotNetAPI.Errors
{
    public class MathCatException : Exception
    {
        public MathCatException(string message) : base(message) { }
    }
}
