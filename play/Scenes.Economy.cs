// The hangar's economy part: CurrencyManager (wallets, ranks, premium) and DailyManager with their data
// (src/Resources/Currency), the shop part (Scenes.Shop.cs), then the player's profile and rename, the premium
// time on the main menu, the daily reward window, the chests window with its drop table and the opened chest's
// loot, and the ship-to-free experience exchange.
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The shop's objects and windows (Scenes.Shop.cs).</summary>
        static partial void BuildHangarShop(GameObject canvas);

        /// <summary>
        /// Registers the economy's prefabs once: "Currency/CurrencyManager", the loot tables
        /// "Currency/Loot/&lt;name&gt;" (Simple, Epic, Legendary) and the chests "Currency/Chests/&lt;name&gt;".
        /// The loot names catalogue items, so the shop catalogue is loaded first.
        /// </summary>
        public static void LoadEconomyData()
        {
            if (Resources.Load<GameObject>("Currency/CurrencyManager") != null) return;
            LoadShopCatalogue();
            Prefabs.Load("Currency/CurrencyManager", "Currency/Chests");
        }

        /// <summary>A copy of the CurrencyManager prefab, as a scene holds one; battle scenes may add one too.</summary>
        public static CurrencyManager AddCurrencyManager()
        {
            LoadEconomyData();
            var manager = Object.Instantiate(Resources.Load<GameObject>("Currency/CurrencyManager"));
            manager.name = "CurrencyManager";
            return manager.GetComponent<CurrencyManager>();
        }

        static partial void BuildHangarEconomy(GameObject canvas)
        {
            AddCurrencyManager();
            BuildHangarShop(canvas);

            var daily = new GameObject("DailyManager").AddComponent<DailyManager>();
            daily.rewards = JsonDocument.Parse(Resources.Load<TextAsset>("Currency/DailyRewards").text).RootElement
                .GetProperty("rewards").EnumerateArray().Select(DailyReward).ToArray();

            var main = hangarWindows.windows.First(w => w.isMain).Panel;
            BuildPremiumInfo(main);
            BuildPlayerProfile(HangarWindow("Profile"));
            BuildDailyReward(HangarWindow("DailyReward"));
            Ui.Button(main, "DailyButton", "Daily reward").onClick.AddListener(() => hangarWindows.OpenWindow("DailyReward"));
            BuildChests(HangarWindow("Chests"));
            Ui.Button(main, "ChestsButton", "Chests").onClick.AddListener(() => hangarWindows.OpenWindow("Chests"));
            BuildChestOpen(canvas);
            BuildExpExchange(canvas);
        }

        /// <summary>A day of the calendar: {"type": "CurrencyReward" or "PremiumReward", and its fields}.</summary>
        static DailyRewardBase DailyReward(JsonElement spec)
        {
            var reward = (DailyRewardBase)System.Activator.CreateInstance(Prefabs.FindType(spec.GetProperty("type").GetString()));
            var fields = JsonDocument.Parse(JsonSerializer.Serialize(spec.EnumerateObject()
                .Where(p => p.Name != "type").ToDictionary(p => p.Name, p => p.Value))).RootElement;
            Prefabs.Fill(reward, fields, null);
            return reward;
        }

        /// <summary>An amount with its currency icon.</summary>
        static CurrencyDrawable CurrencyAmount(GameObject parent, string name)
        {
            var drawable = Ui.Child(parent, name).AddComponent<CurrencyDrawable>();
            drawable.icon = Ui.Image(drawable.gameObject, "Icon");
            drawable.text = Ui.Text(drawable.gameObject, "Amount");
            return drawable;
        }

        /// <summary>The premium time left on the main menu, and the button to buy it.</summary>
        static void BuildPremiumInfo(GameObject main)
        {
            var info = Ui.Child(main, "Premium");
            var viewer = info.AddComponent<MainMenuViewer>();
            viewer.mainMenuObject = main;
            viewer.premiumInfo = info;
            viewer.premiumCanvasGroup = info.AddComponent<CanvasGroup>();
            viewer.alphaSettings = new Vector2(0.5f, 1f);
            viewer.premiumLeftText = Ui.Text(info, "TimeLeft");
            viewer.shopPanelManager = HangarWindow("Shop").GetComponent<PanelManager>();
            Ui.Button(info, "PremiumButton", "VIP").onClick.AddListener(() => hangarWindows.OpenBuyPremium());
        }

        /// <summary>The captain's rank, experience, next rank and its reward, league and Elo, and the rename button.</summary>
        static void BuildPlayerProfile(GameObject window)
        {
            var viewer = window.AddComponent<PlayerProfileViewer>();
            viewer.nicknameText = Ui.Text(window, "Nickname");
            viewer.rankName = Ui.Text(window, "RankName");
            viewer.rankIcon = Ui.Image(window, "RankIcon");
            viewer.imageExpProgress = Ui.Image(window, "ExpProgress");
            viewer.currentExpProgress = Ui.Text(window, "ExpText");
            var next = Ui.Child(window, "NextRank");
            viewer.nextRankName = Ui.Text(next, "Name");
            viewer.nextRankReward = CurrencyAmount(next, "Reward");
            viewer.playerLeague = Ui.Image(window, "League");
            viewer.playerElo = Ui.Text(window, "Elo");
            Ui.Button(window, "RenameButton", "Rename").onClick.AddListener(viewer.ShowEditNickaname);
        }

        /// <summary>The seven days of the calendar, the claim button with the time left, and the video button.</summary>
        static void BuildDailyReward(GameObject window)
        {
            var viewer = window.AddComponent<DailyRewardViewer>();
            viewer.windowObject = window;
            viewer.defaultSprite = Placeholder("day");
            viewer.selectSprite = Placeholder("day_selected");
            var days = Ui.Child(window, "Days");
            viewer.rewardDrawables = Enumerable.Range(1, 7).Select(i =>
            {
                var day = Ui.Child(days, "Day" + i);
                day.AddComponent<CanvasGroup>();
                var drawable = day.AddComponent<DailyRewardDrawable>();
                drawable.panel = day.AddComponent<Image>();
                drawable.dayText = Ui.Text(day, "Day");
                var currency = Ui.Child(day, "Currency");
                drawable.softReward = CurrencyAmount(currency, "Soft");
                drawable.hardReward = CurrencyAmount(currency, "Hard");
                var premium = Ui.Child(day, "Premium");
                drawable.premiumIcon = Ui.Image(premium, "Icon");
                drawable.premiumText = Ui.Text(premium, "Days");
                return drawable;
            }).ToArray();
            viewer.claimButton = Ui.Button(window, "ClaimButton", "Claim");
            viewer.claimButton.onClick.AddListener(viewer.Claim);
            viewer.timeLeftText = Ui.Text(window, "TimeLeft");
            viewer.adsButton = Ui.Button(window, "AdsButton");
            viewer.adsButton.onClick.AddListener(viewer.ShowADS);
            viewer.adsButtonText = Ui.Text(viewer.adsButton.gameObject, "Text");
        }

        /// <summary>The three chests with their prices, the free chest's timer, and the drop table.</summary>
        static void BuildChests(GameObject window)
        {
            var viewer = window.AddComponent<ShopChestViewer>();
            viewer.itemRecived = Clip("ItemReceived");
            viewer.AddLootSound = Clip("AddLoot");
            viewer.AddBigLootSound = Clip("AddBigLoot");
            viewer.BasicTimeDelay = 0.5f;
            viewer.NotIcon = Placeholder("no_icon");

            foreach (var name in new[] { "Simple", "Epic", "Legendary" })
            {
                var panel = Ui.Child(window, name);
                var drawable = panel.AddComponent<ChestDrawable>();
                drawable.chest = Resources.Load<GameObject>("Currency/Chests/" + name).GetComponent<Chest>();
                var buy = Ui.Button(panel, "BuyButton");
                drawable.currencyDrawable = buy.gameObject.AddComponent<CurrencyDrawable>();
                drawable.currencyDrawable.icon = Ui.Image(buy.gameObject, "Icon");
                drawable.currencyDrawable.text = Ui.Text(buy.gameObject, "Amount");
                buy.onClick.AddListener(drawable.chest.chestType == ChestType.Simple ? (UnityEngine.Events.UnityAction)drawable.BuySoftChestAction : drawable.HardChestAction);
                Ui.Button(panel, "InfoButton", "?").onClick.AddListener(drawable.OpenInfo);
                if (drawable.chest.chestType == ChestType.Simple)
                {
                    var free = Ui.Button(panel, "FreeButton");
                    var timer = free.gameObject.AddComponent<FreeChestTimer>();
                    timer.FreeChestButton = free;
                    timer.text = Ui.Text(free.gameObject, "Text");
                    free.onClick.AddListener(drawable.GetFreeContainer);
                    drawable.freeChestTimer = timer;
                }
            }

            viewer.InfoPanel = Ui.Child(window, "DropInfo", false);
            viewer.DropInfoText = Ui.Text(viewer.InfoPanel, "Text");
            viewer.scrollRect = Ui.Child(viewer.InfoPanel, "Scroll").AddComponent<ScrollRect>();
            viewer.InfoSpawnPanel = Ui.Child(viewer.scrollRect.gameObject, "Rows");
            viewer.scrollRect.content = viewer.InfoSpawnPanel.GetComponent<RectTransform>();
            viewer.InfoRowPref = DropRow("Row");
            viewer.ItemInfoRowPref = DropRow("ItemRow");
            viewer.ItemInfoRowPref.AddComponent<TooltipStarter>().ShowOnClick = true;
            Ui.Button(viewer.InfoPanel, "CloseButton", "X").onClick.AddListener(viewer.CloseDropInfo);
        }

        /// <summary>A drop table row prefab: icon, chance (the first text) and name.</summary>
        static GameObject DropRow(string name)
        {
            var row = new GameObject(name, typeof(RectTransform));
            Ui.Image(row, "Icon");
            Ui.Text(row, "Chance");
            Ui.Text(row, "NameText");
            EngineLoop.MakeAsset(row);
            return row;
        }

        /// <summary>The window showing an opened chest's loot, over the other windows.</summary>
        static void BuildChestOpen(GameObject canvas)
        {
            var root = Ui.Child(canvas, "ChestOpen");
            var viewer = root.AddComponent<ChestOpenWindowViewer>();
            viewer.window = Ui.Child(root, "Window", false);
            viewer.bigLootPanel = Ui.Child(viewer.window, "BigLoot").GetComponent<RectTransform>();
            viewer.lootPanel = Ui.Child(viewer.window, "Loot").GetComponent<RectTransform>();
            viewer.bigLootPrefab = LootRow("BigLootRow");
            viewer.lootPrefab = LootRow("LootRow");
            Ui.Button(viewer.window, "CloseButton", "OK").onClick.AddListener(viewer.CloseWindow);
        }

        static GameObject LootRow(string name)
        {
            var row = new GameObject(name, typeof(RectTransform));
            Ui.Image(row, "Icon");
            Ui.Text(row, "Text");
            EngineLoop.MakeAsset(row);
            return row;
        }

        /// <summary>
        /// The exchange of the current ship's experience for free experience, paid in hard currency, over the
        /// ship profile, whose ExpExchangeButton opens it.
        /// </summary>
        static void BuildExpExchange(GameObject canvas)
        {
            var root = Ui.Child(canvas, "ExpExchange");
            var exchange = root.AddComponent<ExpExchange>();
            exchange.accept = Clip("ExchangeAccept");
            exchange.wrong = Clip("ExchangeWrong");
            exchange.ExpExchangeWindow = Ui.Child(root, "Window", false);
            var window = exchange.ExpExchangeWindow;
            exchange.amountSlider = Ui.Slider(window, "Amount");
            exchange.amountSlider.onValueChanged.AddListener(_ => exchange.UpdateRecalculate());
            exchange.ExpValue = Ui.Text(window, "Exp");
            exchange.FreeExpValue = Ui.Text(window, "FreeExp");
            exchange.hardValue = Ui.Text(window, "Hard");
            Ui.Button(window, "ExchangeButton", "Exchange").onClick.AddListener(exchange.ExhangeButton);
            Ui.Button(window, "CloseButton", "X").onClick.AddListener(exchange.CloseWindow);
            exchange.NeedMaxLevelInfoPanel = Ui.Text(window, "NeedMaxLevel", "Upgrade every subsystem of the ship first").gameObject;
            Ui.Button(HangarWindow("ShipProfile"), "ExpExchangeButton", "Free experience").onClick.AddListener(exchange.OpenWindow);
        }
    }
}
