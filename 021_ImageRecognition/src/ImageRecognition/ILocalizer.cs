/*
 * Declares one Localize call that takes a context string and text and returns a string.
 */
namespace ImageRecognition;


public interface ILocalizer
{
    string Localize(string context, string text);
}
