// Stand-in for UniWebView v2 (UniWebView, UniWebViewMessage, UniWebViewEdgeInsets, UniWebViewHelper): keeps url and insets, draws nothing; there is no native web view, so every load completes as failed on the next frame.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate UniWebViewEdgeInsets InsetsForScreenOrientationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event LoadCompleteDelegate OnLoadComplete;
    // Raised by the native view only (page messages, script results, the close button): never here.
#pragma warning disable 0067
    public event ReceivedMessageDelegate OnReceivedMessage;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
#pragma warning restore 0067

    // The SDK's own spelling.
    public InsetsForScreenOrientationDelegate InsetsForScreenOreitation;

    [SerializeField]
    private UniWebViewEdgeInsets _insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    public string url;

    private bool loadPending;

    public UniWebViewEdgeInsets insets
    {
        get { return _insets; }
        set { _insets = value; }
    }

    public void Load()
    {
        loadPending = true;
    }

    // Nothing is drawn, so showing, hiding and the look settings below change nothing.
    public void Show()
    {
    }

    public void Hide()
    {
    }

    public void CleanCache()
    {
    }

    public void CleanCookie(string key = null)
    {
    }

    public void SetTransparentBackground(bool transparent = true)
    {
    }

    public void SetShowSpinnerWhenLoading(bool show)
    {
    }

    public void SetSpinnerLabelText(string text)
    {
    }

    void Update()
    {
        if (loadPending)
        {
            loadPending = false;
            if (OnLoadComplete != null)
                OnLoadComplete(this, false, "UniWebView is not available on this platform: " + url);
        }
    }
}

/// <summary>
/// A message the page sends through a uniwebview:// URL.
/// </summary>
public struct UniWebViewMessage
{
    public string rawMessage { get; private set; }

    public UniWebViewMessage(string rawMessage) : this()
    {
        this.rawMessage = rawMessage;
    }
}

[System.Serializable]
public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public class UniWebViewHelper
{
    // The web view's own units: on this platform they are the screen's pixels.
    public static int screenHeight
    {
        get { return Screen.height; }
    }

    public static int screenWidth
    {
        get { return Screen.width; }
    }
}
