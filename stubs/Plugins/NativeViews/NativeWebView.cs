// Stand-in for the native web view plug-in (a stand-in, not the real native code): nothing is
// drawn; it prints what the player would see ("[webview] ...") and, like the native side, reports
// back to the receiver object by SendMessage: OnWebViewLoaded a couple of frames after a load.
// OnWebViewClosed comes from the view's own close button, which no one can press here; the host can
// send it: `send WebView_CrossClose OnWebViewClosed`.
using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core.Platform;

internal class NativeWebView : IWebViewPlatform
{
    private readonly string m_receiverName;
    private Uri m_url;
    private bool m_disposed = false;

    public NativeWebView(string receiverName)
    {
        m_receiverName = receiverName;
    }

    public void Load(Uri url)
    {
        if (m_disposed)
        {
            return;
        }
        m_url = url;
        Debug.Log("[webview] loading " + url);
        NativeViewMessages.Send(m_receiverName, "OnWebViewLoaded", 2);
    }

    public void Show()
    {
        if (m_disposed)
        {
            return;
        }
        Debug.Log("[webview] showing " + m_url);
    }

    public void Hide()
    {
        if (m_disposed)
        {
            return;
        }
        Debug.Log("[webview] hidden");
    }

    public void ScrollEnabled(bool enabled)
    {
    }

    public void Dispose()
    {
        m_disposed = true;
        NativeViewMessages.Cancel(m_receiverName);
    }
}

/// <summary>
/// Carries the stand-in native views' messages to their receiver objects a number of frames
/// later, the way native callbacks reach Unity on a later frame. It runs on a hidden object made on
/// first use.
/// </summary>
internal class NativeViewMessages : MonoBehaviour
{
    private class Message
    {
        public string receiver;
        public string method;
        public int framesLeft;
    }

    private static NativeViewMessages s_instance;
    private readonly List<Message> m_queue = new List<Message>();

    public static void Send(string receiver, string method, int frames)
    {
        if (s_instance == null)
        {
            GameObject go = new GameObject("NativeViewMessages");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<NativeViewMessages>();
        }
        s_instance.m_queue.Add(new Message { receiver = receiver, method = method, framesLeft = frames });
    }

    public static void Cancel(string receiver)
    {
        if (s_instance != null)
        {
            s_instance.m_queue.RemoveAll(m => m.receiver == receiver);
        }
    }

    void Update()
    {
        foreach (Message message in m_queue.ToArray())
        {
            message.framesLeft--;
            if (message.framesLeft > 0)
            {
                continue;
            }
            m_queue.Remove(message);
            GameObject receiver = GameObject.Find(message.receiver);
            if (receiver != null)
            {
                receiver.SendMessage(message.method, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
