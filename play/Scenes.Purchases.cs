// The hangar's real-money part: the IAP catalogue (prefabs from src/Resources/Purchases/IAPItems.json),
// IAPManager with its "processing" overlay, AdsVideo, the shop window's tabs (soft and hard currency packs,
// VIP days, special offers), and the fleet window's real-money price with the ship offers it sells.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>Registers the IAP items ("Purchases/&lt;name&gt;") once and returns them in catalogue order.</summary>
        public static IAPItem[] LoadPurchaseCatalogue()
        {
            LoadShopCatalogue();
            // Prefabs.Load registers the whole IAPItems set only when the hard_pack_1 prefab
            // cannot be loaded yet, so later calls skip registration. This works only while that
            // name is one of the catalogue's entries.
            if (Resources.Load<GameObject>("Purchases/hard_pack_1") == null) Prefabs.Load("Purchases/IAPItems");
            // The JSON is parsed again on every call, so the result keeps the file's order. Each
            // entry's "name" resolves to Purchases/<name>. An entry with no such prefab makes
            // Resources.Load return null, and the GetComponent call then throws.
            return System.Text.Json.JsonDocument.Parse(Resources.Load<TextAsset>("Purchases/IAPItems").text).RootElement
                .EnumerateArray()
                .Select(spec => Resources.Load<GameObject>("Purchases/" + spec.GetProperty("name").GetString()).GetComponent<IAPItem>())
                .ToArray();
        }

        static partial void BuildHangarPurchases(GameObject canvas)
        {
            // One array serves the IAPManager, the shop's tabs and the fleet window, so all three
            // see the same catalogue objects.
            var items = LoadPurchaseCatalogue();

            var iap = new GameObject("IAPManager").AddComponent<IAPManager>();
            iap.IAPItems = items;
            iap.defaultPrice = "...";
            // The "Processing..." overlay starts inactive (a false third argument creates the
            // child inactive) and is handed to the IAPManager.
            iap.purchaseEffect = Ui.Child(canvas, "PurchaseEffect", false);
            Ui.Text(iap.purchaseEffect, "Text", "Processing...");

            new GameObject("AdsVideo").AddComponent<AdsVideo>();

            BuildShopTabs(HangarWindow("Shop"), items);
            BuildFleetIap(items);

            // First throws if no window has isMain set, so the main window must already be
            // registered.
            var main = hangarWindows.windows.First(w => w.isMain).Panel;
            Ui.Button(main, "ShopButton", "Shop").onClick.AddListener(hangarWindows.OpenBuyHard);
            Ui.Button(main, "VipButton", "VIP").onClick.AddListener(hangarWindows.OpenBuyPremium);
        }

        /// <summary>The shop window's tab pages: currency packs, VIP days and the special offers.</summary>
        static void BuildShopTabs(GameObject shop, IAPItem[] items)
        {
            // The Soft, Hard and Premium pages are found by name and are expected at panel indexes
            // 0, 1 and 2. A missing page makes .gameObject throw.
            var tabs = shop.GetComponent<PanelManager>();

            BuildCurrencyPacks(shop.transform.Find("Soft").gameObject, CurrencyType.Soft, items);
            BuildCurrencyPacks(shop.transform.Find("Hard").gameObject, CurrencyType.Hard, items);
            BuildVip(shop.transform.Find("Premium").gameObject, items);

            // The offers list lives on the window, so it has started before its tab asks it to draw.
            var offers = Ui.Child(shop, "Offers", false);
            // Append returns a new array, so the offers page becomes panel 3 without changing the
            // existing entries, and the Offers tab opens it by that index.
            tabs.panels = tabs.panels.Append(new PanelManager.PanelInfo { index = 3, panel = offers }).ToArray();
            var packs = shop.AddComponent<IAPPackViewer>();
            packs.scrollRect = offers.AddComponent<ScrollRect>();
            packs.content = Ui.Child(offers, "Content").transform;
            // The offer tile is built once under the scroll content and handed to the viewer as
            // its defaultItem.
            packs.defaultItem = PackTile(packs.content.gameObject);

            var buttons = Ui.Child(shop, "Tabs");
            Ui.Button(buttons, "SoftTab", "Soft").onClick.AddListener(() => tabs.OpenPanel(0));
            Ui.Button(buttons, "HardTab", "Hard").onClick.AddListener(() => tabs.OpenPanel(1));
            Ui.Button(buttons, "PremiumTab", "VIP").onClick.AddListener(() => tabs.OpenPanel(2));
            // The offers list is redrawn on every tap of its tab, right after the page is opened.
            Ui.Button(buttons, "OffersTab", "Offers").onClick.AddListener(() => { tabs.OpenPanel(3); packs.Draw(); });
        }

        static void BuildCurrencyPacks(GameObject page, CurrencyType type, IAPItem[] items)
        {
            var viewer = page.AddComponent<IAPCurrencyViewer>();
            viewer.curType = type;
            // One drawable is made per currency pack of this type. For example, 3 soft and 4 hard
            // packs give Pack1..Pack3 on the Soft page and Pack1..Pack4 on the Hard page, all
            // created inactive. With none of a type, that page gets no drawables.
            int count = items.OfType<CurrencyIAPItem>().Count(i => i.currency.type == type);
            viewer.drawables = Enumerable.Range(1, count).Select(n =>
            {
                var go = Ui.Child(page, "Pack" + n, false);
                var drawable = go.AddComponent<IAPCurrencyDrawable>();
                drawable.icon = Ui.Image(go, "Icon");
                drawable.hardValue = Ui.Text(go, "Amount");
                drawable.bonusPanel = Ui.Child(go, "Bonus").transform;
                drawable.bonusText = Ui.Text(drawable.bonusPanel.gameObject, "Text");
                drawable.buyButton = Ui.Button(go, "BuyButton");
                drawable.iapCost = Ui.Text(drawable.buyButton.gameObject, "Price");
                // Each tile's buy button calls that drawable's own BuyAction.
                drawable.buyButton.onClick.AddListener(drawable.BuyAction);
                return drawable;
            }).ToArray();
        }

        static void BuildVip(GameObject page, IAPItem[] items)
        {
            var viewer = page.AddComponent<IAPVipViewer>();
            viewer.panel = page;
            viewer.premiumStatus = Ui.Text(page, "Status");
            viewer.premiumHint = Ui.Text(page, "Hint");
            // Counts every PremuimIAPItem in the catalogue, so the VIP page gets Vip1..VipN in the
            // same way as the currency pages.
            int count = items.OfType<PremuimIAPItem>().Count();
            viewer.drawables = Enumerable.Range(1, count).Select(n =>
            {
                var go = Ui.Child(page, "Vip" + n, false);
                var drawable = go.AddComponent<IAPVipDrawable>();
                drawable.icon = Ui.Image(go, "Icon");
                drawable.daysCount = Ui.Text(go, "Days");
                drawable.buyButton = Ui.Button(go, "BuyButton");
                drawable.iapCost = Ui.Text(drawable.buyButton.gameObject, "Price");
                drawable.buyButton.onClick.AddListener(drawable.BuyAction);
                return drawable;
            }).ToArray();
            // The inactive Debug panel holds a button that calls the viewer's ResetVIP.
            viewer.debugPanel = Ui.Child(page, "Debug", false);
            Ui.Button(viewer.debugPanel, "ResetVipButton", "Reset VIP").onClick.AddListener(viewer.ResetVIP);
        }

        /// <summary>An offer's tile: the ship tile with the pack's prices and contents; a tap shows the ship in the fleet window.</summary>
        static ShipItemDrawable PackTile(GameObject content)
        {
            // Starts from the ordinary ship tile and renames it, then adds the pack's price,
            // crossed price, discount and contents texts.
            var go = ShopUi.ShipTile(content);
            go.name = "PackTile";
            var pack = go.AddComponent<PackDrawable>();
            pack.priceText = Ui.Text(go, "Price");
            pack.crossedPriceText = Ui.Text(go, "CrossedPrice");
            pack.fakePercentText = Ui.Text(go, "Discount");
            var contents = Ui.Child(go, "Contents");
            // The three content displays are always made in the order Soft, Hard, Premium.
            pack.currencies = new[] { "Soft", "Hard", "Premium" }.Select(n => ShopUi.Currency(contents, n)).ToArray();
            // The tile's Button comes from ShipTile; its click goes to the pack drawable, while
            // the returned ShipItemDrawable is what the viewer keeps.
            go.GetComponent<Button>().onClick.AddListener(pack.OnClick);
            return go.GetComponent<ShipItemDrawable>();
        }

        /// <summary>
        /// The fleet window's real-money price with the pack's contents, and the ship offers the catalogue
        /// sells for real money.
        /// </summary>
        static void BuildFleetIap(IAPItem[] items)
        {
            // The true argument includes inactive objects, so the fleet viewer is found even while
            // its window is closed. First throws if there is none.
            var fleet = Object.FindObjectsOfType<ShopShipsViewer>(true).First();
            fleet.iapPrice = ShopUi.Currency(fleet.buyButtonsPanel, "IapPrice", fleet.BuyIapButton);
            // Three bonus displays, Bonus1..Bonus3, sit under the real-money price display.
            fleet.iapBonuses = Enumerable.Range(1, 3).Select(n => ShopUi.Currency(fleet.iapPrice.gameObject, "Bonus" + n)).ToArray();

            var shop = Object.FindObjectsOfType<ShopManager>(true).First();
            // Only inventory offers that name an item are linked. Each one is set on every shop
            // ship with the same item id, so if two offers share an id, the later one in catalogue
            // order wins.
            foreach (var offer in items.OfType<InventoryIAPItem>().Where(i => i.item != null))
            {
                foreach (var ship in shop.ships.Where(s => s.item.id == offer.item.id))
                {
                    ship.iap = offer;
                }
            }
        }
    }
}
