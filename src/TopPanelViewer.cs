using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// View-controller for top panel
/// </summary>
public class TopPanelViewer : MonoBehaviour
{
	public Text PlayButtonText;

	[Header("Currency viewer")]

	/// <summary>
	/// Soft (Coint) currency value
	/// </summary>
	public IntLerpLabel softCurrencyValue;

	/// <summary>
	/// Hard (Crystal) currency value
	/// </summary>
	public IntLerpLabel hardCurrencyValue;

	[Header("Player info viewer")]

	/// <summary>
	/// Player nickname
	/// </summary>
	public Text nicknameText;

	/// <summary>
	/// Percent of next level progress
	/// </summary>
	public Text percentExpProgress;

	/// <summary>
	/// Rank icon
	/// </summary>
	public Image rankIcon;

	/// <summary>
	/// image with progress
	/// </summary>
	public Image imageExpProgress;

	public AudioClip soundAddCurrency;

	public GameObject debugPanel;

	bool started;

	// Use this for initialization
	protected virtual void Start()
	{
		started = true;
		// initialize event
		SingletonObject<PlayerInfo>.Instance.eventSwitchNickname += SwitchNickname;
		SingletonObject<CurrencyManager>.Instance.eventCurrencyValueChange += ChangeCurrency;

		// Set currency views
		softCurrencyValue.SetValue((int)SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.Soft).Value, false);
		// Both currencies are set without animation at start. Later changes animate through
		// ChangeCurrency.
		hardCurrencyValue.SetValue((int)SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.Hard).value, false);

		UpdatePlayerInfo();

		if(debugPanel)
			debugPanel.SwitchActive(Debug.isDebugBuild);
	}

	/// <summary>
	/// Update player panel
	/// </summary>
	protected virtual void UpdatePlayerInfo()
	{
		// Rank info
		UpdateNickname();
		rankIcon.sprite = SingletonObject<CurrencyManager>.Instance.GetRankInfo(-1).icon;

		var curXP = SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.Expirience).Value;
		var minXP = SingletonObject<CurrencyManager>.Instance.GetRankInfo(SingletonObject<CurrencyManager>.Instance.CurrentLevel).needExpirience;
		var maxXP = SingletonObject<CurrencyManager>.Instance.GetRankInfo(SingletonObject<CurrencyManager>.Instance.CurrentLevel + 1).needExpirience;
		// Progress is the share of the current rank's range. For example, XP 150 between 100 and
		// 300 gives 0.25, shown as 25%. Equal bounds would divide by zero.
		var lvlUpPercent = 1f * ((int)curXP - minXP) / (maxXP - minXP);
		imageExpProgress.fillAmount = lvlUpPercent;
		percentExpProgress.UpdateText(string.Format("{0}%", (int)(lvlUpPercent * 100)));
		// The percent text is hidden at max rank.
		percentExpProgress.gameObject.SwitchActive(!SingletonObject<CurrencyManager>.Instance.isMaxLevel);
	}

	public void UpdateNickname()
	{
		var naughty = SingletonObject<SantaClaus>.Instance.IsNaughty;

        // Naughty players get a slightly tinted name colour in rich text.
        nicknameText.UpdateText("<color=" + (naughty ? "#E9FFFF" : "#FFFFFF") + ">" + SingletonObject<PlayerInfo>.Instance.PlayerName + "</color>");
	}

	/// <summary>
	/// Handle currency change
	/// </summary>
	protected void ChangeCurrency(CurrencyType type, int value)
	{
		switch(type)
		{
			case CurrencyType.Soft:
				SingletonObject<SoundManager>.Instance.PlayOneSound(soundAddCurrency);
				softCurrencyValue.SetValue(value);
				break;
			case CurrencyType.Hard:
				SingletonObject<SoundManager>.Instance.PlayOneSound(soundAddCurrency);
				hardCurrencyValue.SetValue(value);
				break;
			// Experience changes refresh the whole rank display and play no sound.
			case CurrencyType.Expirience:
				UpdatePlayerInfo();
				break;
		}
	}

	/// <summary>
	/// Handle save of player name
	/// </summary>
	/// <param name="newNickname"></param>
	protected void SwitchNickname(string newNickname)
	{
		nicknameText.UpdateText(newNickname);
	}

	/// <summary>
	/// Start subscribes first, once the managers are awake; each later enable subscribes again.
	/// </summary>
	private void OnEnable()
	{
		if (!started)
			return;
		SingletonObject<PlayerInfo>.Instance.eventSwitchNickname += SwitchNickname;
		SingletonObject<CurrencyManager>.Instance.eventCurrencyValueChange += ChangeCurrency;
	}

	/// <summary>
	/// Unsubscribing here keeps the managers from calling into a disabled panel.
	/// </summary>
	private void OnDisable()
	{
		// garbage collect
		SingletonObject<CurrencyManager>.Instance.eventCurrencyValueChange -= ChangeCurrency;
		SingletonObject<PlayerInfo>.Instance.eventSwitchNickname -= SwitchNickname;
	}
}
