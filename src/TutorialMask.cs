/*
 * Drives a tutorial overlay that blacks out everything except a hole over a target widget,
 * forwards input through that hole to the target, and can show a tip beside it. Setup must run
 * first: it finds the Block, Trigger and Tip children, caches their widgets and clones the block
 * material. Open then points the trigger at the target, pauses the scene and lays out the hole and
 * the tip. Update lays them out again whenever the target moves or resizes. Close resumes the
 * scene but waits to hide the root until the trigger's press has been released.
 */
using UnityEngine;

public class TutorialMask : MonoBehaviour
{
    private enum Status
    {
        Started,
        Closing,
        Closed,
    }

    /// <summary>
    /// Extra margin used only in UpdateTip's fit tests; it does not shift where the tip is placed.
    /// </summary>
    public int tipSpacing = 50;

    private Transform root;
    private Transform trBlo;
    private Transform trTri;
    private Transform trTip;

    private Status status = Status.Closed;
    private bool disableWithTarget = false;

    private UIPanel panel;
    private UIWidget wiBlo;
    private UIWidget wiTri;
    private UIWidget wiRef;
    private BoxCollider bcRef;
    private Material matBlo;
    private UILabel labTip;
    private UISprite tipBox;
    private UIForwardAllEvents triEvents;
    private TutorialMaskTrigger triCom;
    /// <summary>
    /// The tip box's authored anchor offsets, captured once in Setup so that UpdateTip re-anchors
    /// from the originals rather than from values it has already flipped.
    /// </summary>
    private int boxAnchorL, boxAnchorR, boxAnchorT, boxAnchorB;

    private void Update()
    {
        switch (status)
        {
            case Status.Started:
                // Close clears wiRef, so the break is needed to skip the size check below, which
                // reads wiRef.
                if (disableWithTarget && !wiRef.gameObject.activeInHierarchy)
                {
                    // 窗体被关闭
                    Close();
                    break;
                }

                // Uses the same size rule as UpdateTrigger: a BoxCollider's floored size overrides
                // the widget size. The comparison therefore matches what UpdateTrigger wrote and
                // does not trigger a relayout on every frame.
                int w = wiRef.width, h = wiRef.height;
                if (bcRef)
                {
                    w = Mathf.FloorToInt(bcRef.size.x);
                    h = Mathf.FloorToInt(bcRef.size.y);
                }

                if (wiTri.transform.position != wiRef.transform.position || wiTri.width != w || wiTri.height != h)
                {
                    UpdateContent();
                }
                break;

            case Status.Closing:
                // Checks each frame until the trigger reports release, then finishes the hide that
                // Close postponed.
                if (!triCom.pressed)
                {
                    // 触发窗的按下事件完结了
                    status = Status.Closed;
                    root.gameObject.SetActive(false);
                    triEvents.target = null;
                }
                break;

            case Status.Closed: break;
        }
    }

    // 基于根节点设置各元素
    public void Setup()
    {
        // Setup requires children named Block, Trigger and Tip, and a Tip/Box grandchild, carrying
        // the components fetched below.
        root = transform;
        panel = NGUITools.FindInParents<UIPanel>(root);

        trBlo = root.Find("Block");
        wiBlo = trBlo.GetComponent<UIWidget>();
        UITexture tex = trBlo.GetComponent<UITexture>();
        // The material is cloned so that the hole parameters set in UpdateTrigger change only this
        // mask's texture, not every texture that shares the original material.
        matBlo = new Material(tex.material);
        matBlo.name += "(Clone)";
        tex.material = matBlo;

        trTri = root.Find("Trigger");
        wiTri = trTri.GetComponent<UIWidget>();
        triEvents = trTri.gameObject.AddComponentSafe<UIForwardAllEvents>();
        triCom = trTri.GetComponent<TutorialMaskTrigger>();

        trTip = root.Find("Tip");
        labTip = trTip.GetComponent<UILabel>();
        tipBox = trTip.Find("Box").GetComponent<UISprite>();
        boxAnchorL = tipBox.leftAnchor.absolute;
        boxAnchorR = tipBox.rightAnchor.absolute;
        boxAnchorT = tipBox.topAnchor.absolute;
        boxAnchorB = tipBox.bottomAnchor.absolute;
    }

    // 打开窗口引导，请确认Setup方法已被调用过
    // reference		被引导的目标控件，需要 UIWidget 组件
    // tip              提示文字，没有提示就传null
    // disableWithTarget    打开的情况下，如果目标变成不可用，是否关闭窗口
    public void Open(UIWidget reference, string tip, bool disableWithTarget)
    {
        // A null or destroyed reference returns without changing the mask's state.
        if (!reference) return;
        this.disableWithTarget = disableWithTarget;

        status = Status.Started;
        wiRef = reference;
        // May be null; when it is present, the collider's size defines the hole instead of the
        // widget's size.
        bcRef = wiRef.GetComponent<BoxCollider>();

        // 触发区需要手动把事件转发给目标控件
        triEvents.target = wiRef.gameObject;

        // Order matters: UpdateContent reads wiBlo's size, which ResetBlock's anchor refresh sets.
        // UpdateTip also skips layout while the Tip object is inactive, which ResetTip decides.
        root.gameObject.SetActive(true);
        ResetBlock();
        ResetTip(tip);
        UpdateContent();
        SceneManager.Pause();
    }

    // 关闭窗口引导
    public void Close()
    {
        if (triCom.pressed)
        {
            // 触发窗刚被按下，等它弹起来再关闭窗口，
            // 不然会产生诸如连续点击两次的问题。
            status = Status.Closing;
            // 关闭黑色区，防止阻挡触发窗按下后的鼠标事件。
            trBlo.gameObject.SetActive(false);
            trTip.gameObject.SetActive(false);
        }
        else
        {
            status = Status.Closed;
            root.gameObject.SetActive(false);
            triEvents.target = null;
        }
        // Cleared in both branches; Update's Closing case does not read wiRef, so nothing uses it
        // until the next Open.
        wiRef = null;
        bcRef = null;
        SceneManager.Resume();
    }

    private void UpdateContent()
    {
        UpdateTrigger();
        UpdateTip();
    }

    private void UpdateTrigger()
    {
        // 更新触发区大小与位置
        int w = wiRef.width, h = wiRef.height;
        if (bcRef)
        {
            w = Mathf.FloorToInt(bcRef.size.x);
            h = Mathf.FloorToInt(bcRef.size.y);
        }
        wiTri.transform.position = wiRef.transform.position;
        wiTri.width = w;
        wiTri.height = h;

        // 调整黑框图形大小
        int fullX = wiBlo.width;
        int fullY = wiBlo.height;
        // Takes the target position in the trigger's local space; the math below treats that space
        // as centred on the block.
        Vector3 pos = wiTri.transform.worldToLocalMatrix * wiRef.transform.position;
        float l = pos.x - (w * 0.5f);
        float r = pos.x + (w * 0.5f);
        // t is computed from the smaller y value and b from the larger, and they are sent to _top
        // and _bottom in that form.
        float t = pos.y - (h * 0.5f);
        float b = pos.y + (h * 0.5f);
        // Shifts from a centred range to 0..1 fractions of the block. Example: with a block 1000
        // wide and a target at x=100 with w=200, l=(0+500)/1000=0.5 and r=(200+500)/1000=0.7.
        l = (l + (fullX * 0.5f)) / fullX;
        r = (r + (fullX * 0.5f)) / fullX;
        t = (t + (fullY * 0.5f)) / fullY;
        b = (b + (fullY * 0.5f)) / fullY;

        if (matBlo != null)
        {
            matBlo.SetFloat("_left", l);
            matBlo.SetFloat("_right", r);
            matBlo.SetFloat("_top", t);
            matBlo.SetFloat("_bottom", b);
        }

        panel.Refresh();
    }

    private void UpdateTip()
    {
        if (!trTip.gameObject.activeSelf)
        {
            return;
        }

        // 默认提示位于目标右下方
        // 提示框未被翻转的情况下，pivot应该与改变方向对立
        // 即当提示往左边翻转的时候，pivot应该为右边
        Vector3 pos = trTip.worldToLocalMatrix * wiRef.transform.position;
        // Half-extents of the block, so the tests below compare against the block's right and top
        // edges measured from its centre.
        int fullX = wiBlo.width / 2;
        int fullY = wiBlo.height / 2;
        bool changeX = false, changeY = false;

        // 首先假设提示框水平位置往右侧偏移，计算出顶点，在判断是否超出范围
        Vector3 v = pos;
        // Flips the tip to the left when the box would reach the right edge. Example: fullX=500,
        // pos.x=300, a box 180 wide and a spacing of 50 give 530>=500, so changeX is set and the
        // right anchor offset is used.
        if (pos.x + tipBox.width + tipSpacing >= fullX)
        {
            changeX = true;
            v.x -= boxAnchorR;
        }
        else
        {
            v.x -= boxAnchorL;
        }

        int refY = wiRef.height / 2;
        int labY = labTip.height / 2;
        // If the target's top plus the box height and spacing stays below the block's top edge,
        // the tip goes above the target and changeY is set; otherwise it goes below.
        if (pos.y + refY + tipBox.height + tipSpacing < fullY)
        {
            changeY = true;
            v.y += refY + labY + boxAnchorT;
            // NGUI's SetAnchor takes left, bottom, right, top; here the saved top and bottom
            // offsets are swapped and negated to mirror the box vertically.
            tipBox.SetAnchor(trTip.gameObject, boxAnchorL, -boxAnchorT, boxAnchorR, -boxAnchorB);
        }
        else
        {
            v.y -= refY + labY + boxAnchorT;
            tipBox.SetAnchor(trTip.gameObject, boxAnchorL, boxAnchorB, boxAnchorR, boxAnchorT);
        }

        if (changeX)
        {
            labTip.pivot = UIWidget.Pivot.Right;
        }
        else
        {
            labTip.pivot = UIWidget.Pivot.Left;
        }

        if (changeX && changeY)
        {
            tipBox.flip = UIBasicSprite.Flip.Both;
        }
        else if (changeX)
        {
            tipBox.flip = UIBasicSprite.Flip.Horizontally;
        }
        else if (changeY)
        {
            tipBox.flip = UIBasicSprite.Flip.Vertically;
        }
        else
        {
            tipBox.flip = UIBasicSprite.Flip.Nothing;
        }

        trTip.localPosition = v;
        panel.Refresh();
    }

    private void ResetBlock()
    {
        trBlo.gameObject.SetActive(true);
        wiBlo.ResetAndUpdateAnchors();
    }

    private void ResetTip(string tip)
    {
        // A null or empty tip hides the Tip object, which also makes UpdateTip return early until
        // the next Open.
        trTip.gameObject.SetActive(!string.IsNullOrEmpty(tip));
        labTip.text = tip ?? string.Empty;
        tipBox.ResetAndUpdateAnchors();
    }
}
