/*
 * Binds purchases of one currency type to a fixed set of drawables, once at Start and again after
 * IAPManager reports initialization.
 */
using System.Linq;
using UnityEngine;


public class IAPCurrencyViewer : MonoBehaviour
{
    public CurrencyType curType = CurrencyType.Hard;
    protected IAPItem[] iapItems;

    public IAPCurrencyDrawable[] drawables;

    bool init = false;

    protected virtual void Start()
    {
        iapItems = SingletonObject<IAPManager>.Instance.IAPItems.Where(i => i is CurrencyIAPItem 
        && ((CurrencyIAPItem)i).currency.type == curType).ToArray();

        
        // Fills as many slots as the smaller count allows: five items and three drawables fill
        // three, and spare drawables are left as they are.
        for (int i = 0; i < Mathf.Clamp(iapItems.Length, 0, drawables.Length); i++)
        {
            drawables[i].SetItem((CurrencyIAPItem)iapItems[i]);
        }
    }

    protected virtual void Update()
    {
        if (!init && SingletonObject<IAPManager>.Instance.IsInitialized())
        {
            for (int i = 0; i < Mathf.Clamp(iapItems.Length, 0, drawables.Length); i++)
            {
                drawables[i].SetItem((CurrencyIAPItem)iapItems[i]);
            }
            // Keeps the post-initialization refresh to a single pass.
            init = true;
        }
    }
}
