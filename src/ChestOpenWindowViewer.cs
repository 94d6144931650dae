using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window that shows what an opened chest gave: the big loot (ships, items) on one line and the
/// currencies on another, each line centred for the count of its kind.
/// </summary>
public class ChestOpenWindowViewer : MonoBehaviour
{
    public static ChestOpenWindowViewer Instance;

    public GameObject window;

    [Header("Big loot")]
    public RectTransform bigLootPanel;
    /// <summary>
    /// A row with the children "Icon" (Image) and "Text".
    /// </summary>
    public GameObject bigLootPrefab;
    public float bigLootSpacing = 300;

    [Header("Loot")]
    public RectTransform lootPanel;
    public GameObject lootPrefab;
    public float lootSpacing = 160;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Opens the window empty; the loot is shown as it comes.
    /// </summary>
    public void OpenChestWindow()
    {
        bigLootPanel.DestroyAllChildrens();
        lootPanel.DestroyAllChildrens();
        window.SwitchActive(true);
        window.transform.SetAsLastSibling();
    }

    public void ShowBigItemLoot(Sprite icon, string description, int specialCount)
    {
        AddRow(bigLootPrefab, bigLootPanel, icon, description, specialCount, bigLootSpacing);
    }

    public void ShowLoot(Sprite icon, int amount, int simpleCount)
    {
        AddRow(lootPrefab, lootPanel, icon, amount.ToString(), simpleCount, lootSpacing);
    }

    public void CloseWindow()
    {
        window.SwitchActive(false);
    }

    /// <summary>
    /// The k-th of n rows sits at (k - (n - 1) / 2) × spacing: three rows at -1, 0 and +1 spacing.
    /// </summary>
    void AddRow(GameObject prefab, RectTransform panel, Sprite icon, string text, int count, float spacing)
    {
        int index = CountActiveRows(panel);
        GameObject row = Instantiate(prefab, panel);
        row.SetActive(true);
        row.transform.localPosition = new Vector3((index - (count - 1) / 2f) * spacing, 0, 0);
        row.FindInChildren("Icon").GetComponent<Image>().sprite = icon;
        row.FindInChildren("Text").GetComponent<Text>().text = text;
    }

    static int CountActiveRows(Transform panel)
    {
        int n = 0;
        foreach (Transform child in panel)
        {
            if (child.gameObject.activeSelf) n++;
        }
        return n;
    }
}
