/*
 * Renders one ship as a leaf on a tree line. Draw colours the frame and highlight by ownership and
 * by in-app or chest origin, reads the specialization the ship needs, and places the leaf relative
 * to its line. Regular ships sit above the line and form the thresholds that TreeBranch
 * interpolates between. In-app and chest ships go below the line and count as unlocked. Clicks
 * pass through SelectButton to the tree viewer.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TreeDrawable : MonoBehaviour
{
    public ShipShopItem item
    {
        get;
        set;
    }

    /// <summary>
    /// needSpec is the specialization cost. It keeps its previous value when the cost has none of
    /// the checked currencies.
    /// </summary>
    [Space()]
    public int needSpec;
    /// <summary>
    /// needSpecB equals needSpec for ships that start on their own line and is 0 for ships whose
    /// start is another line; only top leaves feed a line's thresholds.
    /// </summary>
    public int needSpecB;
    public int startBranch;
    public bool unlocked;

    public GameObject specPanel;
    public Text specText;

    public GameObject topArrow;
    public GameObject topArrowLocked;
    public GameObject topArrowUnlocked;
    public GameObject downArrow;
    public GameObject startArrow;

    public bool unlockable = true;
    public bool onTop = true;

    [Space()]
    public GameObject buyedPanel;
    public GameObject notBuyedPanel;
    public Color32 frameBaseColor;
    public Color32 frameBaseBuyedColor;
    public Color32 frameIapColor;
    public Color32 frameIapBuyedColor;
    public Color32 frameChestColor;
    public Color32 frameChestBuyedColor;
    public Image[] colorableImages;

    [Space()]
    public Image selected;
    public Color32 selectedBaseColor;
    public Color32 selectedBaseBuyedColor;
    public Color32 selectedIapColor;
    public Color32 selectedChestColor;

    private TreeBranch owner;

    public ShipItemDrawable shipDrawable;

    public void Draw(ShipShopItem item, TreeBranch owner, float minPos)
    {
        this.owner = owner;
        this.item = item;
        shipDrawable.DrawShip(item, ShopShipsViewer.Instance);

        // Owned ships get the bought frame colours and the bought panel.
        bool isBuyed = SingletonObject<InventoryManager>.Instance.HasItem(item.item);

        foreach (Image colorable in colorableImages)
        {
            if (!isBuyed)
            {
                if (item.iap)
                {
                    colorable.color = frameIapColor;
                }
                else if (item.isFromChest)
                {
                    colorable.color = frameChestColor;
                }
                else
                {
                    colorable.color = frameBaseColor;
                }
            }
            else
            {
                if (item.iap)
                {
                    colorable.color = frameIapBuyedColor;
                }
                else if (item.isFromChest)
                {
                    colorable.color = frameChestBuyedColor;
                }
                else
                {
					colorable.color = frameBaseBuyedColor;
				}
            }
        }

        // In-app and chest are checked before ownership, so an owned in-app or chest ship keeps
        // its own highlight colour.
        if (item.iap)
        {
            selected.color = selectedIapColor;
        }
        else if (item.isFromChest)
        {
            selected.color = selectedChestColor;
        }
        else if (isBuyed)
        {
            selected.color = selectedBaseBuyedColor;
        }
        else
        {
            selected.color = selectedBaseColor;
        }

        buyedPanel.SwitchActive(isBuyed);
        notBuyedPanel.SwitchActive(!isBuyed);

        if (item.iap || item.isFromChest)
        {
            onTop = false;
            unlocked = true;
            specPanel.SwitchActive(false);
        }
        else
        {
            specPanel.SwitchActive(!isBuyed);
            // The first cost found among cruiser, destroyer and battleship sets the need; a
            // general specialization cost then overrides it.
            if (item.cost.GetCost(CurrencyType.SpecCruiser, 0) != null)
            {
                needSpec = (int)item.cost.GetCost(CurrencyType.SpecCruiser, 0).cost;
            }
            else if (item.cost.GetCost(CurrencyType.SpecDestroyer, 0) != null)
            {
                needSpec = (int)item.cost.GetCost(CurrencyType.SpecDestroyer, 0).cost;
            }
            else if (item.cost.GetCost(CurrencyType.SpecBattleship, 0) != null)
            {
                needSpec = (int)item.cost.GetCost(CurrencyType.SpecBattleship, 0).cost;
            }

            if (item.cost.GetCost(CurrencyType.Specialization, 0) != null) needSpec = (int)item.cost.GetCost(CurrencyType.Specialization, 0).cost;

            // Only ships that start on their own line show the number on the leaf.
            if (item.branchStartId == item.branchId)
            {
                specText.text = needSpec.ToString();
            }
            else
            {
                specText.text = string.Empty;
            }

            if (item.branchStartId != item.branchId)
            {
                needSpecB = 0;
                topArrowUnlocked.SwitchActive(isBuyed);
                topArrowLocked.SwitchActive(!isBuyed);
            }
            else
            {
                needSpecB = needSpec;
                // Lock state compares against the line's currentLevel, which TreeBranch.Draw sets
                // before spawning leaves.
                topArrowUnlocked.SwitchActive(owner.currentLevel >= needSpecB);
                topArrowLocked.SwitchActive(owner.currentLevel < needSpecB);
            }
        }

        var targetPos = Vector3.zero;

        // x is measured from the line's left end. Example: step 100, position 3 and minPos 100
        // give x 200. A position-0 leaf is placed its own width left of the line.
        if (item.branchPosition != 0)
        {
            targetPos.x = owner.owner.horizontalStep * item.branchPosition - minPos;
        }
        else
        {
            targetPos.x = -GetComponent<RectTransform>().sizeDelta.x;
        }

        // Positioned leaves sit half their height plus half the line height above or below the
        // line centre. A position-0 leaf stays at y 0.
        if (item.branchPosition != 0)
        {
            targetPos.y = onTop ? GetComponent<RectTransform>().sizeDelta.y / 2 + owner.owner.defaultBranch.transform.GetComponent<RectTransform>().sizeDelta.y / 2 :
            -GetComponent<RectTransform>().sizeDelta.y / 2 - owner.owner.defaultBranch.transform.GetComponent<RectTransform>().sizeDelta.y / 2;
        }

        transform.localPosition = targetPos;

        // startArrow is turned off only for positioned leaves; a position-0 leaf keeps its prefab
        // state.
        if (item.branchPosition != 0)
        {
            startArrow.SwitchActive(false);
            topArrow.SwitchActive(onTop);
        }
        else
        {
            topArrow.SwitchActive(false);
        }
        startBranch = item.branchStartId;
    }

    public void SelectButton()
    {
        owner.owner.Select(this);
    }
}
