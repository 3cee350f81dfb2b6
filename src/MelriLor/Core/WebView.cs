using System;
using UnityEngine;
using MelriLor.Core.Platform;

namespace MelriLor.Core
{
    /// <summary>
    /// A native web view over the page it loads. The native side reports back by SendMessage to a
    /// receiver object the web view makes: OnWebViewLoaded once the page has loaded, and
    /// OnWebViewClosed when the user closes the view with its own close button. Hide does not
    /// count as closing.
    /// </summary>
    public class WebView : IDisposable
    {
        private IWebViewPlatform m_platform;
        private GameObject m_receiverObject;

        public WebView(string name)
        {
            m_receiverObject = new GameObject("WebView_" + name);
            UnityEngine.Object.DontDestroyOnLoad(m_receiverObject);
            WebViewMessageReceiver receiver = m_receiverObject.AddComponent<WebViewMessageReceiver>();
            receiver.Owner = this;

            m_platform = new NativeWebView(m_receiverObject.name);
        }

        /// <summary>
        /// True once the page of the last Load has loaded.
        /// </summary>
        public bool Loaded { get; private set; }

        /// <summary>
        /// True once the user has closed the view; showing it again clears it.
        /// </summary>
        public bool Closed { get; private set; }

        public void Load(Uri url)
        {
            Loaded = false;
            m_platform.Load(url);
        }

        public void Show()
        {
            Closed = false;
            m_platform.Show();
        }

        public void Hide()
        {
            m_platform.Hide();
        }

        public void Dispose()
        {
            if (m_platform != null)
            {
                m_platform.Dispose();
                m_platform = null;
            }
            if (m_receiverObject != null)
            {
                UnityEngine.Object.Destroy(m_receiverObject);
                m_receiverObject = null;
            }
        }

        internal void OnLoaded()
        {
            Loaded = true;
        }

        internal void OnClosed()
        {
            Closed = true;
        }
    }

    /// <summary>
    /// Receives the native web view's messages for its WebView.
    /// </summary>
    public class WebViewMessageReceiver : MonoBehaviour
    {
        internal WebView Owner { get; set; }

        void OnWebViewLoaded()
        {
            if (Owner != null)
            {
                Owner.OnLoaded();
            }
        }

        void OnWebViewClosed()
        {
            if (Owner != null)
            {
                Owner.OnClosed();
            }
        }
    }
}
