/*
 * Persistent singleton that wraps one UniWebView. Init must run before the other methods, because
 * they all use _webView. OpenWebView loads a URL and shows the view at once or after a successful
 * load. It can also store a Lua callback that receives success and the error message. Edge insets
 * come from two NGUI anchor transforms projected to the screen, then converted into UniWebView's
 * screen units. They are computed again when the screen orientation changes.
 */
using System;
using UnityEngine;
using LuaInterface;

public class UniWebViewManager : MonoBehaviour
{
    private UniWebView _webView;

    static UniWebViewManager _instance;
    public static UniWebViewManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Reading Instance before Awake, or after the object is destroyed, throws.
                throw new System.Exception("resource manager is not started or deleted");
            }
            return _instance;
        }
    }

    public GameObject uniWebViewObject{ get; private set; }

    Transform anchorTopLeft;
    Transform anchorBottomRight;

    LuaFunction onLoadCompleteCB;

    bool showOnLoadBegin;

    UniWebViewEdgeInsets uniWebViewEdgeInsets = new UniWebViewEdgeInsets(1, 1 , 1 , 1);
    UniWebViewEdgeInsets defaultUniWebViewEdgeInsets = new UniWebViewEdgeInsets(0, 0, 0, 0);

    void Awake()
    {
        // The object survives scene loads; a later Awake overwrites _instance.
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    /// <summary>
    /// Reuses a scene object named UniWebView and its view if one exists; handlers are attached only
    /// when the view is added here.
    /// </summary>
    public void Init()
    {
        string name = "UniWebView";
        // An existing scene object with this name is used again instead of creating a second one.
        uniWebViewObject = GameObject.Find(name);
        if(uniWebViewObject == null)
        {
            uniWebViewObject = new GameObject(name);
        }
        _webView = uniWebViewObject.GetComponent<UniWebView>();
        if (_webView == null)
        {
            _webView = uniWebViewObject.AddComponent<UniWebView>();

            _webView.OnReceivedMessage += OnReceivedMessage;
            _webView.OnLoadComplete += OnLoadComplete;
            _webView.OnWebViewShouldClose += OnWebViewShouldClose;
            _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
            _webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
        }

        // These insets cover the top half of the screen with a 5-unit margin. They stay only in
        // the field until CalcUniWebViewEdgeInsets replaces them.
        int h = (int)(UniWebViewHelper.screenHeight * 0.5f);
        uniWebViewEdgeInsets = new UniWebViewEdgeInsets(5, 5, h, 5);
    }

    public void OpenWebView(string url, bool show)
    {
        DebugEx.Log(String.Format("----- OpenWebView url={0}", url));
        _webView.url = url;
        _webView.Load();

        if(show)
        {
            _webView.Show();
        }
        // The flag is stored so that OnLoadComplete knows whether it still has to show the view.
        showOnLoadBegin = show;
    }

    public void OpenWebView(string url, bool show, LuaFunction func)
    {
        OpenWebView(url, show);
        // A null function keeps any callback already stored.
        if (func != null)
            onLoadCompleteCB = func;
    }

    public void ShowWebView()
    {
        _webView.Show();
    }

    public void HideWebView()
    {
        _webView.Hide();
        // Clearing the callback stops a later load completion from calling Lua.
        onLoadCompleteCB = null;
    }

    public void CleanCache()
    {
        _webView.CleanCache();
    }

    public void CleanCookie()
    {
        _webView.CleanCookie(null);
    }

    public void SetTransparentBackground(bool transparent = true)
    {
        _webView.SetTransparentBackground(transparent);
    }

    public void SetShowSpinnerWhenLoading(bool show)
    {
        _webView.SetShowSpinnerWhenLoading(show);
    }

    public void SetSpinnerLabelText(string text)
    {
        _webView.SetSpinnerLabelText(text);
    }

    public UniWebViewEdgeInsets CalcUniWebViewEdgeInsets()
    {
        if(anchorTopLeft != null && anchorBottomRight != null)
        {
            Vector3 posTopLeft = UICamera.currentCamera.WorldToScreenPoint(anchorTopLeft.position);
            Vector3 posBottomRight = UICamera.currentCamera.WorldToScreenPoint(anchorBottomRight.position);

            DebugEx.Log(String.Format("----- WebView CalcUniWebViewEdgeInsets posTopLeft:{0}, posBottomRight:{1}", posTopLeft, posBottomRight));

            // Example: Screen.height 1080 and a UniWebView height of 540 give scale 2.
            float scale = Screen.height * 1.0f /UniWebViewHelper.screenHeight;
            // Screen y starts at the bottom, so the top inset is the distance down from the top
            // edge. For example, y 980 gives (1080 − 980) / 2 = 50.
            int top = (int)((Screen.height - (int)posTopLeft.y) / scale);
            int left = (int)(posTopLeft.x / scale);
            // The bottom-right y is already measured from the bottom edge, so it only needs
            // scaling.
            int bottom = (int)(posBottomRight.y / scale);
            int right = (int)((Screen.width - (int)posBottomRight.x) / scale);
            
            uniWebViewEdgeInsets = new UniWebViewEdgeInsets(top, left, bottom, right);
            // The new insets are applied to the view at once as well as returned.
            _webView.insets = uniWebViewEdgeInsets;

            DebugEx.Log(string.Format("----- WebView CalcUniWebViewEdgeInsets aTop:{0}, aLeft:{1}, aBottom:{2}, aRight:{3},\r\n            uniScreenWidth:{4}, uniScreenHeight:{5}, ScreenWidth:{6}, ScreenHeight:{7}, scale:{8}", top, left, bottom, right,UniWebViewHelper.screenWidth,UniWebViewHelper.screenHeight,Screen.width,Screen.height,scale));
            
            return uniWebViewEdgeInsets;
        }

        // Without both anchors, zero insets are returned and the view is left unchanged.
        return defaultUniWebViewEdgeInsets;
    }

    public void SetRectTransform(Transform topLeft, Transform bottomRight)
    {
        // Both anchors are required; if either is null, the call is ignored and the previous
        // anchors stay.
        if (topLeft != null && bottomRight != null)
        {
            anchorTopLeft = topLeft;
            anchorBottomRight = bottomRight;
            CalcUniWebViewEdgeInsets();
        }
    }

    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        Debug.Log(message.rawMessage);
    }

    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            if(!showOnLoadBegin)
            {
                webView.Show();
            }

            DebugEx.Log(String.Format("----- WebView OnLoadComplete"));
        }
        else
        {
            Debug.Log("Something wrong in webview loading: " + errorMessage);
        }

        // The Lua callback runs for both success and failure, with arguments (success,
        // errorMessage).
        if (onLoadCompleteCB != null)
        {
            onLoadCompleteCB.Call(new object[] { success, errorMessage });
        }
    }

    bool OnWebViewShouldClose(UniWebView webView)
    {
        // The close is allowed only for the managed view, and the reference to it is dropped.
        if (webView == _webView)
        {
            _webView = null;
            return true;
        }
        return false;
    }

    void OnEvalJavaScriptFinished(UniWebView webView, string result)
    {
        Debug.Log("js result: " + result);
    }

    UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        // After a rotation, the insets are recomputed from the anchors, or zeros are returned when
        // none are set.
        return CalcUniWebViewEdgeInsets();
    }
}
