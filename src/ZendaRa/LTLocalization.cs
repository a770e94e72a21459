using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace ZendaRa
{
    public enum LanguageType
    {
        CN,
        EN
    }

    /// <summary>
    /// The game's texts by id, in Chinese for a Chinese system and in English otherwise, from
    /// Resources/Localization/Text.json.
    /// </summary>
    public static class LTLocalization
    {
        private static Dictionary<string, Dictionary<string, string>> table;

        public static LanguageType LanguageType
        {
            get
            {
                SystemLanguage language = Application.systemLanguage;
                return language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional
                    ? LanguageType.CN
                    : LanguageType.EN;
            }
        }

        /// <summary>
        /// The text for the id in the current language; an unknown id comes back as it is.
        /// </summary>
        public static string GetText(string id)
        {
            if (table == null)
            {
                table = JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(Resources.Load<TextAsset>("Localization/Text").text);
            }
            Dictionary<string, string> texts;
            string text;
            if (table.TryGetValue(id, out texts) && texts.TryGetValue(LanguageType == LanguageType.CN ? "cn" : "en", out text))
            {
                return text;
            }
            return id;
        }
    }
}
