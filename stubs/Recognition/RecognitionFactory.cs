// Stands in for Recognition.RecognitionFactory of the product's closed Recognition library, which creates the cloud
// (speech service / LUIS / ILP) recognizers. Here: the recognizers of this project. Settings (AppContext data, set in
// runtimeconfig or by the host): "Recognition.LanguagePatternsFile" (default: LanguagePatterns.txt beside this
// assembly) and "Recognition.Keywords" (wake words, separated by ';').
using System;
using Recognition.Interfaces;

namespace Recognition
{
    public enum LanguageRecognitionTechnology
    {
        eILP
    }

    public static class RecognitionFactory
    {
        public static IKeywordRecognition CreateKeywordRecognitionInstance()
        {
            var keywords = AppContext.GetData("Recognition.Keywords") as string ?? string.Empty;
            return new KeywordRecognition(keywords.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        }

        public static ISpeechRecognition CreateSpeechRecognitionInstance()
        {
            return new SpeechRecognition();
        }

        /// <param name="floatingNumberWorkaroundEnabled">Asks the cloud engine to repair decimal numbers; patterns capture them as typed.</param>
        public static ILanguageRecognition CreateLanguageRecognitionInstance(LanguageRecognitionTechnology technology, bool floatingNumberWorkaroundEnabled)
        {
            var file = AppContext.GetData("Recognition.LanguagePatternsFile") as string
                ?? System.IO.Path.Combine(AppContext.BaseDirectory, "LanguagePatterns.txt");
            return new LanguageRecognition(file);
        }
    }
}
