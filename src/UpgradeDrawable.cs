/*
 * Shows one upgrade item: DrawUpgrade sets its icon, name and localized description, and the
 * progress fill shows levels against a maximum taken from the current ship or passed in directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeDrawable : MonoBehaviour
{
    public Image panelImage;
    public Image iconImage;
    public Text nameText;
    public Text descText;
    public Image progressImage;

    public Sprite selected;
    public Sprite notSelected;

    public UpgradeItem CurrentUpgrade { get; private set; }

    public virtual void DrawUpgrade(UpgradeItem upgrade)
    {
        CurrentUpgrade = upgrade;
        iconImage.sprite = upgrade.Icon;
        nameText.text = upgrade.DisplayName;
        // Descriptions are looked up under the items/ prefix; an empty term clears the text.
        if (upgrade.descriptionTerm != string.Empty)
        {
            descText.text = I2.Loc.ScriptLocalization.Get("items/" + upgrade.descriptionTerm);
        }
        else
        {
            descText.text = string.Empty;
        }
    }

    /// <summary>
    /// Redraws on enable once an upgrade has been set.
    /// </summary>
    private void OnEnable()
    {
        if (CurrentUpgrade)
        {
            DrawUpgrade(CurrentUpgrade);
        }
    }

    public virtual void UpdateProgressFill()
    {
        var ship = SingletonObject<InventoryManager>.Instance.GetCurrentShip();

        var upgrade = SingletonObject<InventoryManager>.Instance.GetUpgradeInShip(ship, CurrentUpgrade);
        // Fill is the upgrade count over the ship's subsystem maximum. Example: 3 of 5 gives 0.6.
        // No upgrade or a zero maximum gives 0.
        if (upgrade == null || ship.subsystemMaxLevel == 0)
        {
            progressImage.fillAmount = 0;
        }
        else
        {
            progressImage.fillAmount = 1.0f * (int)upgrade.count / ship.subsystemMaxLevel;
        }
    }

    public virtual void UpdateProgressFill(int currentLevel, int maxLevel)
    {
        progressImage.fillAmount = 1.0f * currentLevel / maxLevel;
    }

    public virtual void Select()
    {
        SingletonObject<UpgradeViewer>.Instance.SelectUpgrade(CurrentUpgrade, false);
    }
}
