/*
 * Opens the rule UI for ruleID through the Lua callback when clicked, doing nothing if the ID is
 * empty or the callback is unset.
 */
using UnityEngine;

public class LoadRuleUIOnClick : MonoBehaviour
{
    public string ruleID;

    void OnClick()
    {
        if (!string.IsNullOrEmpty(ruleID) && LuaFunctionHelper.OpenRuleUI != null)
        {
            LuaFunctionHelper.OpenRuleUI(ruleID);
        }
    }
}
