/*
 * Fills a group of CharacteristicCounter widgets with ship or weapon stats. If no counters are
 * assigned, it collects them from under parentObject, either in Start or on the first draw. The
 * upgrade methods show a preview on counters whose stat the upgrade affects, as the current value
 * against the value computed with the upgrade. All other counters show a plain value. The
 * CreateAutoCounters overloads assign stats to counters by position and hide the counters left
 * over.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacteristicViewer : MonoBehaviour
{
    public Text nameText;
    public Transform parentObject;
    public CharacteristicCounter[] counters;

    void Start()
    {
        if(counters == null || counters.Length == 0)
            counters = parentObject.GetComponentsInChildren<CharacteristicCounter>();
    }

    public void DrawCharacteristic(CharacteristicsEnum c, IСharacteristicsItem item)
    {
        // This repeats the Start lookup because DrawCharacteristic can be called before Start has
        // run.
        if (counters == null || counters.Length == 0)
            counters = parentObject.GetComponentsInChildren<CharacteristicCounter>();

        // Only the first counter bound to the stat is updated. If none matches, nothing is drawn.
        var counter = counters.FirstOrDefault(ch => ch != null && ch.characteristics == c);

        if (counter != null)
        {
            counter.SetValue((int)item.GetValueСharacteristics(c, null, null), c);
        }
    }

    public void DrawCharacteristicUpgrade(UpgradeItem upgrade, IСharacteristicsItem item)
    {
        var ship = item as ShipInventoryItem;

        var containsUpgrade = SingletonObject<InventoryManager>.Instance.GetUpgradeInShip(ship, upgrade);

        if (upgrade.statlistInViewer != null && upgrade.statlistInViewer.Length > 0)
        {
            // Position i of statlistInViewer rebinds counter i to that stat. UpdateCharacteristic
            // also refreshes the title when the stat changes.
            for (int i = 0; i < upgrade.statlistInViewer.Length; i++)
            {
                counters[i].UpdateCharacteristic(upgrade.statlistInViewer[i]);
            }
        }

        // The upgrade's current level is its count inside the ship, or 0 when the ship does not
        // contain it yet.
        var currentUpgradeLvl = containsUpgrade == null ? 0 : (int) containsUpgrade.count;
        // Where is lazy, so every Contains call below re-runs this filter over upgrade.values.
        var relevantCounters = counters.Where(c => upgrade.values.Any(u => u.type == c.characteristics));

        for (int i = 0; i < counters.Length; i++)
        {
            // The preview shows only while the ship can still level the subsystem. For example,
            // with subsystemMaxLevel 5 and level 5 already fitted, a plain value is shown.
            if (relevantCounters.Contains(counters[i]) && currentUpgradeLvl < ship.subsystemMaxLevel)
            {
                // The left value is the stat as it stands. The right value is the stat computed
                // with this upgrade passed in and a final argument of 1.
                counters[i].SetValues((int)item.GetValueСharacteristics(counters[i].characteristics), (int)item.GetValueСharacteristics(counters[i].characteristics, null, upgrade, 1), counters[i].characteristics);
            }
            else
            {
                counters[i].SetValue((int) item.GetValueСharacteristics(counters[i].characteristics), counters[i].characteristics);
            }
        }

        // This needs item to be a ShipInventoryItem, because the as-cast result is used for the
        // name and the level cap.
        SetName(ship.DisplayName, ship.itemType == ItemTypeEnum.Ship);
    }

    public void DrawCharacteristicUpgradeItem(UpgradeItem upgrade, InventoryInfoItem ship, Weapon item)
    {
        var insideShipItem = ship.GetInsideItem(item);

        var containsUpgrade = SingletonObject<InventoryManager>.Instance.GetUpgradeInInventoryItem(insideShipItem, upgrade);

        var currentUpgradeLvl = containsUpgrade == null ? 0 : (int)containsUpgrade.count;
        var relevantCounters = counters.Where(c => upgrade.values.Any(u => u.type == c.characteristics));

        for (int i = 0; i < counters.Length; i++)
        {
            // Unlike the ship version, no level cap is checked here, so affected counters always
            // get the preview.
            if (relevantCounters.Contains(counters[i]))
            {
                counters[i].SetValues((int)item.GetValueСharacteristics(counters[i].characteristics), (int)item.GetValueСharacteristics(counters[i].characteristics, null, upgrade, 1), counters[i].characteristics);
            }
            else
            {
                counters[i].SetValue((int)item.GetValueСharacteristics(counters[i].characteristics), counters[i].characteristics);
            }
        }

        SetName(item.DisplayName, false);
    }

    public void SetName(string name, bool isShip)
    {
        if(nameText)
            nameText.UpdateText(name.ToUpper());
    }

    public void CreateAutoCounters(InventoryInfoItem ship, СharacteristicsInfo[] stats)
    {
        for (int i = 0; i < counters.Length; i++)
        {
            // Counters beyond the number of stats are hidden. For example, 6 counters and 4 stats
            // leave the last 2 inactive.
            counters[i].gameObject.SwitchActive(i < stats.Length);

            if (i >= stats.Length)
                continue;

            // Counters without a title are left unchanged.
            if (counters[i] != null && counters[i].title)
            {
                counters[i].UpdateCharacteristic(stats[i].type);
                // Interpolation is off, so the value appears at once instead of animating. A zero
                // value is still skipped by SetValue.
                counters[i].SetValue(stats[i].value, stats[i].type, false);
            }
        }
    }

    public void CreateAutoCounters(InventoryInfoItem ship, UpgradeInfo[] stats)
    {
        for (int i = 0; i < counters.Length; i++)
        {
            counters[i].gameObject.SwitchActive(i < stats.Length);

            if (i >= stats.Length)
                continue;

            if (counters[i] != null && counters[i].title)
            {
                counters[i].UpdateCharacteristic(stats[i].type);
                // valuePerCount is shown as a percentage of a base of 100. For example, 0.25
                // becomes 125.
                counters[i].SetValue((int)(100 + stats[i].valuePerCount * 100), stats[i].type, true);
            }
        }
    }
}
