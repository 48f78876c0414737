using UnityEngine;
using LuaInterface;

/// <summary>
/// Passes clicks on links in this object's HTML text to a Lua listener, with the link's target.
/// </summary>
public class HTMLManager : MonoBehaviour
{
    private LuaFunction linkListener;

    public void SetLinkListener(LuaFunction listener)
    {
        linkListener = listener;
    }

    public void ClearLinkListener()
    {
        linkListener = null;
    }

    /// <summary>
    /// Receiver of the "OnLinkClicked" message the HTML text sends when a link is clicked.
    /// </summary>
    void OnLinkClicked(string link)
    {
        if (linkListener != null)
        {
            linkListener.Call(link);
        }
    }

    void OnDestroy()
    {
        linkListener = null;
    }
}
