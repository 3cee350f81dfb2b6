using System;
using UnityEngine;

namespace MelriLor.CrossPromo
{
    /// <summary>
    /// What the cross-promo shows: its promo text in each language it has, and the language to
    /// show. It sits on the managers prefab, where ConfigManager finds it; the game sets the
    /// language from the device language at start-up.
    /// </summary>
    public class CrossPromoConfig : MonoBehaviour
    {
        /// <summary>
        /// Two-letter codes, each with the promo text at the same index in m_promoTexts.
        /// </summary>
        [SerializeField] private string[] m_languageCodes = new string[] { "en" };
        [SerializeField] private string[] m_promoTexts = new string[] { "More games from the studio" };
        [SerializeField] private string m_language = "en";

        public string Language
        {
            get { return m_language; }
        }

        /// <summary>
        /// The text in the current language; the first text when that language has none.
        /// </summary>
        public string PromoText
        {
            get
            {
                int index = Array.IndexOf(m_languageCodes, m_language);
                if (index < 0 || index >= m_promoTexts.Length)
                {
                    index = 0;
                }
                return m_promoTexts.Length > 0 ? m_promoTexts[index] : string.Empty;
            }
        }

        /// <summary>
        /// Takes a two-letter code such as "en" or "fr".
        /// </summary>
        public void SetLanguage(string code)
        {
            m_language = code;
        }
    }
}
