/*
 * Fills one slot of a reward screen with a ship's icon, name and experience gained, whether that
 * gain levels it up, and one ribbon per reward type; InitEmpty switches the slot to its empty
 * state instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RewardShipUI : MonoBehaviour
{
    public int slotIndex;
    public Image shipImage;
    public Text shipNameText;
    public Text xpText;
    public RectTransform levelup;

    public RectTransform ribbonPanel;
    public RibbonDecal baseRibbon;

    public GameObject isEmptyPanel;

    public bool isVIP;
    public GameObject VIPPanel;
    public GameObject normalPanel;

    private List<GameObject> spawnedRibbons = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        // The ribbon is a template cloned by SpawnRibbons, so it stays hidden itself.
        baseRibbon.gameObject.SwitchActive(false);
    }
    
    /// <summary>
    /// Destroys the ribbons from any previous call, then makes one per event type labelled with
    /// that type's count; events A, A, B give two ribbons, A with 2 and B with 1.
    /// </summary>
    public void SpawnRibbons(RewardManager.RewardEvent[] events)
    {
        spawnedRibbons.ForEach(x => Destroy(x));
        spawnedRibbons.Clear();

        var groups = events.GroupBy(x => x.type);
        foreach (var group in groups)
        {
            var ribbon = Instantiate(baseRibbon, ribbonPanel.transform, true);
            ribbon.transform.localScale = Vector3.one;
            ribbon.gameObject.SwitchActive(true);
            ribbon.Create(SingletonDontDestroy<RewardManager>.Instance.GetRewardType(group.Key), group.Count() );
            spawnedRibbons.Add(ribbon.gameObject);
        }
    }

    public void Init(InventoryItem item, int exp)
    {
        shipImage.sprite = item.Icon;
        shipNameText.text = item.DisplayName;
        xpText.text = exp.ToString();

        var playerItem =  SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(item);
        var shipItem = (ShipInventoryItem) playerItem.item;
        var initialExp = playerItem.exp;
        // The level-up badge shows when adding the awarded experience to the ship's stored
        // experience crosses a level as judged by IsLevelUp.
        var finalExp = playerItem.exp + exp;

        levelup.gameObject.SwitchActive(shipItem.baseUpgrade.IsLevelUp(initialExp, finalExp));
    }

    public void InitEmpty()
    {
        normalPanel.SwitchActive(false);
        isEmptyPanel.SwitchActive(true);
    }
}
