using UnityEngine;

/// <summary>
/// Turns chat text (OrignalText) into the player's language through the translation service and
/// hands the result to TranslatedText and to the caller's done, else to the chat in the scene.
/// TranslatedText is empty while a translation is on its way.
/// </summary>
public class BitTranslate
{
    public static readonly BitTranslate Instance = new BitTranslate();
    public static string OrignalText = string.Empty;
    public static string TranslatedText = string.Empty;

    public static string TargetLanguage
    {
        get { return LocalizationLang.Instance ? LocalizationLang.Instance.MyLanguageID : PlayerPrefs.GetString("Lang", "en"); }
    }

    public void Convert(System.Action<string> done = null)
    {
        TranslatedText = string.Empty;
        TranslationService.Translate(OrignalText, TargetLanguage, done == null ? (System.Action<string>)Deliver : text => { TranslatedText = text; done(text); });
    }

    void Deliver(string text)
    {
        TranslatedText = text;
        GameChat game = Object.FindObjectOfType<GameChat>();
        if (game)
        {
            game.GameTraslatedResult(text);
            return;
        }
        LobbyChat lobby = Object.FindObjectOfType<LobbyChat>();
        if (lobby)
            lobby.LobbyTraslatedResult(text);
    }
}
