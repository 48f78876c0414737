/*
 * Creates UI panels for Lua. The single-argument CreatePanel loads an asset bundle and runs a
 * coroutine that instantiates "<name>Panel" under the GUI root and attaches LuaBehaviour,
 * UIAutoScale and UIAutoFit. The overloads that take a LuaFunction hand loading to ResourceManager
 * and report the result through that function.
 */
using UnityEngine;
using System.Collections;
using LuaInterface;
using Debuger = DebugEx;


namespace SimpleFramework {
    /// <summary>
    /// 面板管理类
    /// </summary>
    public class PanelManager : View {

        Transform parent;
        Transform Parent
        {
            get
            {
                // Unity's null check is also true for a destroyed Transform, so the GUI root is
                // looked up again after it is lost.
                if (parent == null)
                    parent = ZENVOVIO.GameManager.Instance.GUIObj.transform;
                return parent;
            }
        }

        /// <summary>
        /// 创建面板，请求资源管理器
        /// </summary>
        public void CreatePanel(string name)
        {
            AssetBundle bundle = AppFacade.Instance.GetManager<ResourceManager>("ResourceManager").LoadBundle(name);
            // The coroutine finishes frames later, so the panel does not exist yet when this
            // method returns.
            StartCoroutine(StartCreatePanel(name, bundle, string.Empty));

            DebugEx.LogWarning("CreatePanel::>> " + name + " " + bundle);
        }

        public Resource CreatePanel(string name, LuaFunction func)
        {
            // The callback adds the same three components as the coroutine path but does not call
            // LuaBehaviour.OnInit before passing the object to func.
            Resource res = ResourceManager.Instance.LoadUI(name, (obj) =>
            {
                obj.AddComponent<LuaBehaviour>();
                obj.AddComponent<UIAutoScale>();
                obj.AddComponent<UIAutoFit>();
                func.Call(obj);
            });
            return res;
        }

        public Resource PreloadPanel(string name, LuaFunction func)
        {
            Resource res = ResourceManager.Instance.PreloadUI(name, (r) =>
            {
                // func is optional here, unlike in CreatePanel, where it is called unchecked.
                if (func != null)
                    func.Call(r);
            });
            return res;
        }

        public void OnRequestResource(string type, AssetBundle bundle, string text = null)
        {
        }

        IEnumerator StartCreatePanel(string name, AssetBundle bundle, string text, LuaFunction func)
        {
            // Example: name "Login" loads and names the object "LoginPanel", which is also the
            // name the duplicate check below looks for.
            name += "Panel";
            GameObject prefab = bundle.Load(name) as GameObject;
            yield return new WaitForEndOfFrame();

            // Skips when a panel of that name is already a direct child of the GUI root or the
            // bundle has no such prefab; bundle itself must be non-null for the Load above.
            if (Parent.FindChild(name) != null || prefab == null)
            {
                yield break;
            }

            GameObject go = Instantiate(prefab) as GameObject;
            go.name = name;
            go.layer = LayerMask.NameToLayer("Default");
            // Parenting first and resetting local scale and position afterwards leaves the panel
            // at the parent's origin at unit scale.
            go.transform.SetParent(Parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            yield return new WaitForEndOfFrame();
            go.AddComponent<LuaBehaviour>().OnInit(bundle, null);
            go.AddComponent<UIAutoScale>();
            go.AddComponent<UIAutoFit>();

            // func must be non-null; it receives the panel only after the components are added.
            func.Call(go);
        }

        IEnumerator StartCreatePanel(string name, AssetBundle bundle, string text)
        {
            name += "Panel";
            GameObject prefab = bundle.Load(name) as GameObject;
            yield return new WaitForEndOfFrame();

            if (Parent.FindChild(name) != null || prefab == null)
            {
                yield break;
            }

            GameObject go = Instantiate(prefab) as GameObject;
            go.name = name;
            go.layer = LayerMask.NameToLayer("Default");
            go.transform.SetParent(Parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            yield return new WaitForEndOfFrame();
            go.AddComponent<LuaBehaviour>().OnInit(bundle, null);
            go.AddComponent<UIAutoScale>();
            go.AddComponent<UIAutoFit>();
        }
    }
}
