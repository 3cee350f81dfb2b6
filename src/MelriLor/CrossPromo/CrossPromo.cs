using System;
using System.Collections;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.CrossPromo
{
    /// <summary>
    /// The cross-promotion overlay. It shows its promo for m_showDuration seconds of real time when
    /// it starts and each time it is resumed, and hides at once when paused. OnCrossPromoShowingChanged
    /// is raised on every change of IsShowing.
    /// </summary>
    public class CrossPromo : Singleton<CrossPromo>
    {
        [SerializeField] private float m_showDuration = 3f;

        private bool m_paused = false;
        private bool m_isShowing = false;

        public event Action<bool> OnCrossPromoShowingChanged;

        public bool IsShowing
        {
            get { return m_isShowing; }
        }

        void Start()
        {
            if (!m_paused)
            {
                StartCoroutine(ShowPromo());
            }
        }

        public void Pause()
        {
            m_paused = true;
            StopAllCoroutines();
            SetShowing(false);
        }

        /// <summary>
        /// Resuming when not paused does nothing.
        /// </summary>
        public void Resume()
        {
            if (m_paused)
            {
                m_paused = false;
                StartCoroutine(ShowPromo());
            }
        }

        private IEnumerator ShowPromo()
        {
            CrossPromoConfig config = ConfigManager.Instance.GetConfig<CrossPromoConfig>();
            if (config != null)
            {
                Debug.Log("[cross-promo] showing \"" + config.PromoText + "\" (" + config.Language + ")");
            }
            else
            {
                Debug.Log("[cross-promo] showing");
            }
            SetShowing(true);

            // Real time, so the promo also goes away while the game's time is frozen.
            yield return new WaitForSecondsRealtime(m_showDuration);

            SetShowing(false);
        }

        private void SetShowing(bool showing)
        {
            if (m_isShowing == showing)
            {
                return;
            }

            m_isShowing = showing;
            if (!showing)
            {
                Debug.Log("[cross-promo] hidden");
            }

            if (OnCrossPromoShowingChanged != null)
            {
                OnCrossPromoShowingChanged(showing);
            }
        }
    }
}
