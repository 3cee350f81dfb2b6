// Stand-in for the Facebook SDK for Unity (Facebook.Unity), not the SDK itself: only the calls the
// game makes. Nothing is sent; what would be sent is printed as "[facebook] ...". Log-in always
// succeeds, and callbacks run at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        /// <summary>
        /// onHideUnity and authResponse are ignored in this stub, while the SDK calls onHideUnity
        /// when its own UI covers or uncovers the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // A new session: nobody is logged in yet.
            IsInitialized = true;
            IsLoggedIn = false;
            Debug.Log("[facebook] initialised");

            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Debug.Log("[facebook] app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string asked = permissions == null ? "public_profile" : string.Join(", ", permissions);
            IsLoggedIn = true;
            Debug.Log("[facebook] logged in (read permissions: " + asked + ")");

            if (callback != null)
            {
                callback(new LoginResult());
            }
        }

        /// <summary>
        /// This stub prints only the message and ignores the recipients, filters, exclusions,
        /// recipient limit, data and title, which the SDK passes to its request dialog.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.Log("[facebook] app request: \"" + message + "\"");

            if (callback != null)
            {
                callback(new AppRequestResult());
            }
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("[facebook] feed share: \"" + linkName + "\" - \"" + linkCaption + "\" - \"" + linkDescription + "\" "
                + "(link " + link + ", picture " + picture + ")");

            if (callback != null)
            {
                callback(new ShareResult());
            }
        }

        private class LoginResult : ILoginResult
        {
        }

        private class AppRequestResult : IAppRequestResult
        {
        }

        private class ShareResult : IShareResult
        {
        }
    }
}
