/*
 * Opens a shop chest and shows its rewards, and fills a drop-chance panel for a chest. OpenChest
 * rolls the loot table once and grants every reward at once. It then schedules one sound-and-icon
 * reveal per reward in the chest window, spacing them by growing delays. ShowDropInfo rebuilds the
 * info rows from the table's drop-chance list and places each row with a fresh FloatTable. It then
 * sizes the scroll content from that table's final height. Callers reach the component through the
 * static Instance, which is set in Awake.
 */
using System;
using System.Linq;
using UnityEngine;
/// <summary>
/// Class viwer chest in shop
/// </summary>
/// 
public class ShopChestViewer : MonoBehaviour
{
	/// <summary>
	/// Set to the most recent instance in Awake; nothing here clears it.
	/// </summary>
	public static ShopChestViewer Instance;

    public AudioClip itemRecived, AddLootSound, AddBigLootSound;

    [Header("InfoPanel")]
    public GameObject InfoPanel;
    public GameObject InfoSpawnPanel;
    public GameObject InfoRowPref;
    public GameObject ItemInfoRowPref;
    public Sprite NotIcon;
    public UnityEngine.UI.Text DropInfoText;
    public UnityEngine.UI.ScrollRect scrollRect;

	/// <summary>
	/// Delay before the first reward reveal in OpenChest; every later reveal is offset from it.
	/// </summary>
	public float BasicTimeDelay;

	private void Awake()
	{
		Instance = this;
	}
    /// <summary>
    /// Open rewrds window
    /// </summary>
    /// <param name="LootTable"></param>
    public void OpenChest(WeightedLootTable LootTable)
    {
        //Open window loot chest
        ChestOpenWindowViewer.Instance.OpenChestWindow();

		//Counter for position animation
		float DelayTime = BasicTimeDelay;

        //Drop rewards from loot table
        WeightedLootResult result = LootTable.Drop(false, false);

        // Totals from this first pass go to every reveal call, so the chest window knows how many
        // special and simple rewards to expect before any of them is shown.
        int SpecialContentCount = 0;
        int SimpleContentCount = 0;
        
        //visual animation count specials and not
        foreach (WeightedLootResultElement r in result.content)
        {
            WeightedLootBase reward = r.GetContent();
            if (reward.ShowAsSpecial())
            {
                SpecialContentCount++;
            }
            else  
            {
                SimpleContentCount++;
            }
        }
        
        foreach (WeightedLootResultElement r in result.content)
        {
            WeightedLootBase reward = r.GetContent();

            // The reward is granted right away; only its display is delayed. The int cast drops
            // any fraction of amount.
            reward.GiveReward((int)r.amount);

            // Each foreach iteration has its own reward and r variables, so every delayed callback
            // shows its own reward rather than the last one in the list.
            this.Invoke(() =>
            {
                if (reward.ShowAsSpecial())
                {
                    SingletonObject<SoundManager>.Instance.PlayOneSound(AddBigLootSound);
                    ChestOpenWindowViewer.Instance.ShowBigItemLoot(reward.GetIcon(), reward.GetDescription(), SpecialContentCount);
                }
                else
                {
                    SingletonObject<SoundManager>.Instance.PlayOneSound(AddLootSound);
                    ChestOpenWindowViewer.Instance.ShowLoot(reward.GetIcon(), (int)r.amount, SimpleContentCount);
                }
            }, DelayTime);
            // Special reveals leave a longer gap. With BasicTimeDelay 1 and rewards simple,
            // special, simple, the reveals are scheduled at 1, 1.5 and 2.3.
            DelayTime += reward.ShowAsSpecial() ? 0.8f : 0.5f;
            
        }
    }
    /// <summary>
    /// Show drop window
    /// </summary>
    /// <param name="chest"></param>
    public void ShowDropInfo(Chest chest)
    {
        InfoPanel.SetActive(true);
        // The localized template receives the table's group count wrapped in a rich-text color
        // tag.
        DropInfoText.text = string.Format(I2.Loc.ScriptLocalization.Get("DropInfoText"), "<color=#9DFFFEFF>" + chest.LootTable.GetGroupCount() + "</color>");
        
        //destroy old rows
        foreach (UnityEngine.Transform trans in InfoSpawnPanel.transform)
        {
            // Unity's Destroy takes effect after the current frame, so removing children while
            // iterating the transform does not disturb the loop.
            Destroy(trans.gameObject);
        }

        //Create new Rows
        WeightedLootResult res = chest.LootTable.GetDropChanceList();
        // A new table on each call makes row positions restart from the top every time the panel
        // opens.
        FloatTable table = new FloatTable();
        // Each row's percentage is its share of this total, so the shares are independent of how
        // the weights are scaled.
        float sumDropChance = 0;
        foreach (WeightedLootResultElement r in res.content)
        {
            sumDropChance += r.DropChance;
        }
        // Sorting descending on booleans puts true first: ship rewards, then item rewards, then
        // everything else. OrderBy is stable, so the list order holds within each group.
        var newResult = res.content.OrderByDescending(x => x.content != null && x.content is WeightedLootShip).ThenByDescending(x => x.content != null && x.content is WeightedLootItem);
        foreach (WeightedLootResultElement r in newResult)
        {
            //Is WeightedLootBase
            GameObject row = null;
            Sprite icon = NotIcon;

            // For content rewards, the prefab and the table position both come from ShowAsSpecial,
            // so a big row always gets a big line in the layout.
            if (r.content != null)
            {
                icon = r.content.GetIcon();
                //big items or simple
                row = Instantiate(r.content.ShowAsSpecial() ? ItemInfoRowPref : InfoRowPref, InfoSpawnPanel.transform);
                //position
                row.transform.localPosition = table.GetTablePosition(r.content.ShowAsSpecial());
                //Icon from reward
                row.FindInChildren("Icon").GetComponentInChildren<UnityEngine.UI.Image>().sprite = icon;
                //percent
                float percent = (100f / sumDropChance) * r.DropChance;
                // Shares under 3 keep two decimals. Weight 1 of a 300 total gives 0.333…, shown as
                // 0.33%; weight 100 gives 33.333…, shown as 33.3%.
                row.GetComponentInChildren<UnityEngine.UI.Text>().text = percent < 3 ? Math.Round(percent, 2) + "%" : Math.Round(percent, 1) + "%";
                //name
                row.FindInChildren("NameText").GetComponent<UnityEngine.UI.Text>().text = r.content.GetName();
                //for tooltip of a row
                TooltipStarter tp = row.GetComponent<TooltipStarter>();
                // Only rows whose prefab carries a TooltipStarter get a tooltip.
                if (tp)
                {
                    r.content.InitTooltipForInfo(tp);
                }
            }
            else if(r.currencyCost != null)
            {
                //Rewrad is currecy
                icon = SingletonObject<CurrencyManager>.Instance.GetCurrency(r.currencyCost.type).icon;
                //spasin row
                row = Instantiate(InfoRowPref, InfoSpawnPanel.transform);
                //position from helpFunc
                row.transform.localPosition = table.GetTablePosition(false);
                //currecy sprite
                row.FindInChildren("Icon").GetComponentInChildren<UnityEngine.UI.Image>().sprite = icon;
                //percent
                float percent = (100f / sumDropChance) * r.DropChance;
                // Currency rows are always small, and this branch sets only the icon and percent,
                // with no name or tooltip.
                row.GetComponentInChildren<UnityEngine.UI.Text>().text = percent < 3 ? Math.Round(percent, 2) + "%" : Math.Round(percent, 1) + "%";
            }
            else
            {
                // An entry with neither content nor a currency cost gets no row and takes no table
                // position, but its DropChance still counts in the total.
                Debug.LogWarning("<color=red>Drop not set!</color>");
            }
        }
        RectTransform rect = InfoSpawnPanel.GetComponent<RectTransform>();
        // Only the height changes, and it is set to cover every placed row so the scroll area fits
        // them.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, table.GetTableHeight());
        // (0,1) scrolls the list back to its top-left.
        scrollRect.normalizedPosition = new Vector2(0, 1);
    }
    /// <summary>
    /// Close Drop Window
    /// </summary>
    public void CloseDropInfo()
    {
        InfoPanel.SetActive(false);
    }

    /// <summary>
    /// Helper class for position elements on Row
    /// </summary>
    public class FloatTable
    {
        /// <summary>
        /// Line heights and the small cell width used to step row positions.
        /// </summary>
        public const int SMALL_HEIGHT = 120, BIG_HEIGHT = 152;
        public const int SMALL_WIDTH = 240, BIG_WIDTH = 460;

        Vector3 SmallIconPosition;
        public FloatTable()
        {
            // Field initializers run before the constructor body, so StartPosition is already
            // (10,-10,0) here.
            NewRowPosition = SmallIconPosition = StartPosition;
        }
        Vector3 StartPosition = new Vector3(10, -10, 0);
        Vector3 NewRowPosition;
        /// <summary>
        /// 0 while the current small line is empty, SMALL_WIDTH while it holds one cell.
        /// </summary>
        float FilledWidth = 0;

        /// <summary>
        /// Small cells pack two per line, the second offset by SMALL_WIDTH; a big cell always
        /// starts a new line and takes a full BIG_HEIGHT line. From the start (10,-10): small,
        /// small, big give (10,-10), (250,-10), (10,-130), and the next line starts at y = -282.
        /// </summary>
        public Vector3 GetTablePosition(bool isBig)
        {
            //default position
            Vector3 result = StartPosition;

            //is big or not and next position to draw
            if (!isBig)
            {
                if (FilledWidth == 0)
                {
                    result = NewRowPosition;
                    FilledWidth += SMALL_WIDTH;
                }
                else
                {
                    result = NewRowPosition + new Vector3(FilledWidth, 0, 0);
                    FilledWidth = 0;
                    NewRowPosition -= new Vector3(0, SMALL_HEIGHT, 0);
                }
            }
            else
            {
                // A half-filled small line is closed first, so a big cell never shares a line.
                if (FilledWidth > 0)
                {
                    FilledWidth = 0;
                    NewRowPosition -= new Vector3(0, SMALL_HEIGHT, 0);
                }
                result = NewRowPosition;
                NewRowPosition -= new Vector3(0, BIG_HEIGHT, 0);
            }
            return result;
        }
        
        /// <summary>
        /// score for list height
        /// </summary>
        /// <returns></returns>
        public float GetTableHeight()
        {
            // A trailing single small cell still takes a line, so it is counted before the height
            // is read. With one small cell from the start, y goes from -10 to -130 and the height
            // is 130.
            if (FilledWidth != 0)
                NewRowPosition -= new Vector3(0, SMALL_HEIGHT, 0);

            // Row y values grow negative downward, so the negated y is the height, including the
            // 10-unit top offset.
            return -NewRowPosition.y;
        }
    }
}
