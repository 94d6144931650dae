/*
 * Lists purchasable inventory packs the player does not yet own. Start hides the template and
 * collects InventoryIAPItems marked showInTable; Draw, which needs Start to have run, rebuilds the
 * content list from clones of that template.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using I2.Loc;


public class IAPPackViewer : MonoBehaviour
{
    public Transform content;
    public ShipItemDrawable defaultItem;
    public ScrollRect scrollRect;

    List<PackDrawable> drawables=new List<PackDrawable>();


    protected InventoryIAPItem[] iapItems;

    protected virtual void Start()
    {
        defaultItem.gameObject.SwitchActive(false);
        iapItems = SingletonObject<IAPManager>.Instance.IAPItems.OfType<InventoryIAPItem>().Where(x => x.showInTable).ToArray(); 
    }

    public void Draw()
    {
        // Owned items are dropped from the stored array itself, so they stay out of every later
        // Draw.
        iapItems = iapItems.Where(iapItem => !SingletonObject<InventoryManager>.Instance.HasItem(iapItem.item)).ToArray();
        if (content.transform.childCount > 0)
        {
            foreach (Transform child in content.transform)
            {
                // The template is skipped, since it may sit under content alongside the previous
                // clones being destroyed.
                if (child.gameObject != defaultItem.gameObject)
                {
                    Destroy(child.gameObject);
                }
            }
        }
        foreach (InventoryIAPItem item in iapItems)
        {
            ShipItemDrawable newItem = Instantiate<ShipItemDrawable>(this.defaultItem, this.content);
            newItem.gameObject.SwitchActive(true);
            newItem.DrawShip((item.item as ShipInventoryItem));
            var packDrawable = newItem.GetComponent<PackDrawable>();
            packDrawable.Draw(newItem, null);
            drawables.Add(packDrawable);

        }
    }
}
