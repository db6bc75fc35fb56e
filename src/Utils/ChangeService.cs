using System;

namespace PC8824.Utils
{
    /// <summary>
    /// Hands a language change on to its subscribers (App swaps the dictionary).
    /// </summary>
    public class ChangeService
    {
        public event Action<string> OnChangeLanguage;

        public void ChangeLanguagePublish(string language)
        {
            OnChangeLanguage?.Invoke(language);
        }
    }
}
