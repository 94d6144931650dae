/*
 * Builds one horizontal line of the ship tree. Ships are added with AddShip, then Draw sizes and
 * places the line from their branch positions, spawns one leaf per ship, sums owned progress into
 * currentLevel and fills the progress bar and name panel. Both the progress bar and the connector
 * map a progress level to a point on the line by interpolating between the thresholds of the
 * leaves above it. DrawArrow must run after every branch has been drawn, because it reads the
 * owner, the leaves and the currentLevel of the source branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TreeBranch : MonoBehaviour
{
    /// <summary>
    /// Filled by AddShip before Draw. Draw needs at least one ship here, since Min over an empty
    /// list throws.
    /// </summary>
    public List<ShipShopItem> ships = new List<ShipShopItem>();
    /// <summary>
    /// One leaf per ship, added by Draw in ship order; GetPosForSpec, GetPosForSpecLocal and
    /// DrawArrow read it.
    /// </summary>
    public List<TreeDrawable> leaves = new List<TreeDrawable>();

    /// <summary>
    /// Set by DrawArrow to the line whose index matches the start branch of the first cross-line
    /// leaf.
    /// </summary>
    public TreeBranch starterLine;
    public int starterLineLevel;
    public int index;

    public GameObject namePanel;
    public Image background;
    public ProgressBarDrawable progressBar;
    public Text progressBarText;
    public TreeViewer owner
    {
        get;
        private set;
    } 
    /// <summary>
    /// Sum of the progress levels of the owned ships counted in Draw. Leaves read it in their own
    /// Draw to choose locked or unlocked arrows, so it is set before they are spawned.
    /// </summary>
    public int currentLevel
    {
        get;
        private set;
    } 

    public void AddShip(ShipShopItem shopItem)
    {
        ships.Add(shopItem);
    }

    public void Draw(TreeViewer owner)
    {
        this.owner = owner;
        // Line span in local units. Example: positions 1 to 4 with a step of 100 give minPos 100
        // and maxPos 400, so the width is 300 + 50 = 350 and the line starts at x 100.
        float minPos = ships.Min(x => x.branchPosition) * owner.horizontalStep;
        float maxPos = ships.Max(x => x.branchPosition) * owner.horizontalStep;

        bool toSnap = false;
        // A lowest position of 0 moves the line start in by one leaf width, because a position-0
        // leaf is placed to the left of the line.
        if (minPos == 0)
        {
            minPos = owner.defaultLeaf.transform.GetComponent<RectTransform>().sizeDelta.x;
            toSnap = true;
        }

        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxPos - minPos + owner.horizontalStep * 0.5f);
        var position = transform.localPosition;
        position.x = minPos;
        transform.localPosition = position;

        // baseLimit counts every upgrade level of the counted ships, owned or not, while
        // currentLevel counts only owned ones. In-app, chest and disabled ships add to neither.
        int baseLimit = 0;
        currentLevel = 0;
        foreach (var item in ships)
        {
            if (item.iap || item.isFromChest || !item.isEnabled)
            {
                continue;
            }

            baseLimit += (item.item as ShipInventoryItem).baseUpgrade.levels.Length;

            if (SingletonObject<InventoryManager>.Instance.HasItem(item.item))
            {
                currentLevel += (item.item as ShipInventoryItem).GetProgressLevel();
            }
        }

        foreach (var item in ships)
        {
            var drawable = GameObject.Instantiate(owner.defaultLeaf, transform);
            drawable.Draw(item, this, minPos);
            leaves.Add(drawable);

            drawable.gameObject.SwitchActive(true);
        }        

        // With no progress the text stays blank instead of showing zero against the limit.
        if (currentLevel > 0)
        {
            progressBarText.text = currentLevel + "/" + baseLimit;
        }
        else
        {
            progressBarText.text = string.Empty;
        }

        // The fill is the level's local x as a fraction of the line width.
        progressBar.SetTo(GetPosForSpecLocal(currentLevel) / GetComponent<RectTransform>().sizeDelta.x);
        // The name panel is moved up to the parent and set to x 0, so it stays at the viewport's
        // left edge instead of following the line. OnDestroy removes it, because it no longer goes
        // with the branch.
        namePanel.transform.SetParent(transform.parent);
        namePanel.transform.localPosition = new Vector2(0, namePanel.transform.localPosition.y);

        // Title and colours come from the branch info with the same index. When there is none, the
        // panel keeps its prefab look.
        InventoryManager.BranchInfo branchInfo = SingletonObject<InventoryManager>.Instance.branches.FirstOrDefault(x => x.index == index);
        var t = namePanel.GetComponentInChildren<Text>();
        if (branchInfo != null)
        {
            t.text = branchInfo.GetName().ToUpper();
            t.color = branchInfo.colorText;
            background.GetComponentInChildren<Image>().color = branchInfo.colorBack;
        }
    }

    /// <summary>
    /// Gives the world position on this line for a progress level and serves as the connector start
    /// for lines that grow from this one. Top leaves are sorted by branch position, and the first
    /// whose threshold exceeds the level marks the segment. The level is interpolated from the
    /// previous leaf, or from the line's own origin when this is the first leaf or shares the
    /// previous threshold. Example: thresholds 10 at x 200 and 30 at x 400 with level 20 give x
    /// 300. A level that reaches every threshold returns the zero vector.
    /// </summary>
    protected Vector2 GetPosForSpec(int specLevel)
    {
        List<TreeDrawable> ordered = leaves.Where(x => x.onTop).OrderBy(x => x.item.branchPosition).ToList();
        for (int i = 0; i < ordered.Count; i++)
        {
            if (ordered[i].needSpecB > specLevel)
            {
                float value = 0;
                if (i > 0 && ordered[i].needSpecB != ordered[i - 1].needSpecB)
                {
                    value = ordered[i - 1].transform.position.x + Mathf.Lerp(0, ordered[i].transform.position.x - ordered[i - 1].transform.position.x,
                    (specLevel - ordered[i - 1].needSpecB) * 1f / (ordered[i].needSpecB - ordered[i - 1].needSpecB)); ;
                }
                else
                {
                    value = transform.position.x + Mathf.Lerp (0, ordered[i].transform.position.x - transform.position.x,
                    (specLevel) / (ordered[i].needSpecB * 1f));
                }
                return new Vector2(value, transform.position.y);
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Same walk as GetPosForSpec, but in anchored x within the line. Example: a first leaf at x
    /// 150 that needs 5, with level 2, gives 150 × 2 / 5 = 60.
    /// </summary>
    protected float GetPosForSpecLocal(int specLevel)
    {
        List<TreeDrawable> ordered = leaves.Where(x => x.onTop).OrderBy(x => x.item.branchPosition).ToList();
        for (int i = 0; i < ordered.Count; i++)
        {
            if (ordered[i].needSpecB > specLevel)
            {
                float value = 0;
                var targetPos = ordered[i].GetComponent<RectTransform>().anchoredPosition.x;
                if (i > 0 && ordered[i].needSpecB != ordered[i - 1].needSpecB)
                {
                    var prevPos = ordered[i - 1].GetComponent<RectTransform>().anchoredPosition.x;
                    value = prevPos + Mathf.Lerp(0, targetPos - prevPos, (specLevel - ordered[i - 1].needSpecB) * 1f / (ordered[i].needSpecB - ordered[i - 1].needSpecB));
                }
                else
                {
                    value = Mathf.Lerp(0, targetPos, specLevel / (ordered[i].needSpecB * 1f));
                }
                return value;
            }
        }
        // A level past every threshold gives the line's full width, so the bar shows full.
        return GetComponent<RectTransform>().sizeDelta.x;
    }

        /// <summary>
        /// DrawArrow routes its points 0 to 4 from the source line to this line's left end.
        /// </summary>
        public UILineConnector connector;

    public Sprite lockedConnectSprite;
    public Sprite unlockedConnectSprite;

    public Image connectArrowStart;
    public Image connectArrowEnd;

    public Color arrowColorLocked;
    public Color arrowColorUnocked;

    /// <summary>
    /// Connects this line to the line named by the first leaf whose start branch is not this one.
    /// If every leaf starts here, the connector points are hidden instead.
    /// </summary>
    public void DrawArrow(List<TreeBranch> branches)
    {
        if (leaves.Any(x => x.startBranch != index))
        {
            var firstShip = leaves.FirstOrDefault(x => x.startBranch != index);
            var branch = branches.FirstOrDefault(x => x.index == firstShip.startBranch);

            starterLine = branch;

            // SetParent keeps the world position, so the connector is zeroed at the window origin
            // and then becomes a child of this line.
            connector.transform.SetParent(owner.window.transform);
            connector.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            connector.transform.SetParent(transform);

            // Orientation is 1 when the source line has the larger index, which OpenWindow places
            // lower, so the route then climbs upward.
            int orientation = firstShip.startBranch > index ? 1 : -1;
            // The ratio of reference width to screen width converts between canvas and screen
            // units. Example: reference 1920 on a 960-wide screen gives 2, so a 40-high line
            // yields offsetY 10.
            float viewportscale = transform.GetComponentInParent<CanvasScaler>().referenceResolution.x / Screen.width;
            var offsetY = GetComponent<RectTransform>().sizeDelta.y / 2 / viewportscale;

            // Point 0 sits at the edge of the source line, at the point for the leaf's spec need.
            // Point 1 reaches half a vertical step from that line's centre, with the half height
            // taken back out in local units. Point 2 moves to 30 units left of this line, point 3
            // climbs another half step to this line's height, and point 4 ends at this line's x.
            var newV = branch.GetPosForSpec(firstShip.needSpec);
            newV.y += orientation * offsetY;
            connector.transforms[0].position = newV;
            newV = connector.transforms[0].anchoredPosition;
            newV.y += orientation * (owner.verticalStep / 2f - offsetY * viewportscale);
            connector.transforms[1].anchoredPosition = newV;
            newV = connector.transforms[1].position;
            newV.x = transform.position.x - 30;
            connector.transforms[2].position = newV;
            newV = connector.transforms[2].anchoredPosition;
            newV.y += orientation * owner.verticalStep / 2f;
            connector.transforms[3].anchoredPosition = newV;
            newV = connector.transforms[3].position;
            newV.x = transform.GetComponent<RectTransform>().position.x;
            connector.transforms[4].position = newV;

            var line = connector.GetComponent<UILineRenderer>();

            // The connector looks unlocked once the source line has reached the leaf's spec need.
            // The same test sets the colour of every point's child image.
            if (branch.currentLevel >= firstShip.needSpec)
            {
                line.sprite = unlockedConnectSprite;
                foreach (var item in connector.transforms)
                {
                    var img = item.GetComponentInChildren<Image>();
                    if (img)
                    {
                        img.color = arrowColorUnocked;
                    }
                }
            }
            else
            {
                line.sprite = lockedConnectSprite;
                foreach (var item in connector.transforms)
                {
                    var img = item.GetComponentInChildren<Image>();
                    if (img)
                    {
                        img.color = arrowColorLocked;
                    }
                }
            }

            // For an upward route the start arrow turns 180 degrees around Y. Rotate adds to the
            // current rotation on each call.
            if (orientation == 1)
            {
                connectArrowStart.transform.Rotate(Vector3.up * 180);
            }

            connector.ForcedUpdate();
        }
        else
        {
            foreach (RectTransform item in connector.transforms)
            {
                item.gameObject.SwitchActive(false);
            }
        }
    }

    /// <summary>
    /// Draw moved the name panel out of this object's hierarchy, so it has to be destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(namePanel);
    }
}
