// Stand-in for the outside translation web service the chat uses: it answers with the text unchanged.
using System;

public static class TranslationService
{
    public static void Translate(string text, string targetLanguage, Action<string> done) { done(text); }
}
