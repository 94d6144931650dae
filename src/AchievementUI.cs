/*
 * Builds the paged achievements window. FillAchievementsList destroys the previous slot objects
 * and takes the enabled achievement templates. It can drop claimed ones, then sorts them, cuts out
 * the current page and instantiates one slot per template. The page buttons and the hide-claimed
 * toggle change pageCurrent or the stored preference, then rebuild the list. The preference is
 * cached in cachedHideClaimed and persisted in PlayerPrefs. UpdateReadyMarkers pushes the number
 * of claimable achievements to every marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Achievements;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : SingletonObject<AchievementUI>
{
	public GameObject SlotTemplate;
	public GameObject Container;
	public GameObject pagePanel;
	public Text pageCounterText;

	public Toggle HideClaimedUI;

	private List<GameObject> uiAchievementItems = new List<GameObject>();

	public UICounter[] rewardAvailableMarkers;
	private int pageSize = 4;
	private int pageCurrent = 1;
	private int pagesMax = 1;
	/// <summary>
	/// -1 means the flag has not been read from PlayerPrefs yet. 0 and 1 mirror the stored value.
	/// </summary>
	private int cachedHideClaimed = -1;
	private string hidePrefKey = "hideClaimedAchievements";

	private bool hideClaimed
	{
		get
		{
			if (cachedHideClaimed == -1)
			{
				cachedHideClaimed = PlayerPrefs.GetInt(hidePrefKey, 0);
			}

			return cachedHideClaimed == 1;
		}

		set
		{
			cachedHideClaimed = value ? 1 : 0;
			PlayerPrefs.SetInt(hidePrefKey, cachedHideClaimed);
		}
	}

	public void Start()
	{
		UpdateReadyMarkers();
	}

	/// <summary>
	/// Puts claimable or completed entries first, then orders by ascending id. bool.CompareTo
	/// places true after false, so comparing completed2 to completed1 reverses that order. For
	/// example, a completed id 7 sorts before an open id 2. Sorting also creates progress entries
	/// for templates that had none.
	/// </summary>
	static int SortByCompletion(Achievements.AchievementTemplate a1, Achievements.AchievementTemplate a2)
	{
		AchievementBase c1 = AchievementsManager.Instance.GetOrCreateAchievement(a1);
		AchievementBase c2 = AchievementsManager.Instance.GetOrCreateAchievement(a2);

		bool completed1 = c1.IsCompleted() || c1.CanTakeReward();
		bool completed2 = c2.IsCompleted() || c2.CanTakeReward();
		int result = completed2.CompareTo(completed1);
		if (result == 0)
		{
			result = c1.id.CompareTo(c2.id);
		}

		return result;
	}

	public void FillAchievementsList()
	{
		foreach (GameObject uiAchievementItem in uiAchievementItems)
		{
			GameObject.Destroy(uiAchievementItem);
		}

		uiAchievementItems.Clear();

		List<AchievementTemplate> achievements = AchievementsManager.Instance.GetAchevementsList();
		if (hideClaimed)
		{
			// Filters on IsCompleted, so entries that are reached but not yet claimed stay
			// visible.
			achievements = achievements.Where(x =>
                                !AchievementsManager.Instance.GetOrCreateAchievement(x.id).IsCompleted()).ToList();
		}
		achievements.Sort(SortByCompletion);

		//Paging
		if (achievements.Count > pageSize)
		{
			ExtensionMethods.SwitchActive(pagePanel, true);
			// Ceiling division. With 9 items and pageSize 4, tail is 1 and pagesMax is 3.
			int tail = achievements.Count % pageSize;
			if (tail != 0)
			{
				pagesMax = (achievements.Count / pageSize) + 1;
			}
			else
			{
				pagesMax = achievements.Count / pageSize;
			}

			// Clamps the page when the list has shrunk, for example after hiding claimed entries.
			pageCurrent = Mathf.Min(pageCurrent, pagesMax);
			pageCounterText.text = pageCurrent + " / " + pagesMax;
			// The last page takes only the tail. With 9 items, page 3 is GetRange(8, 1).
			if (pageCurrent == pagesMax && tail != 0)
			{
				achievements = achievements.GetRange((pageCurrent - 1) * pageSize, tail);
			}
			else
			{
				achievements = achievements.GetRange((pageCurrent - 1) * pageSize, pageSize);
			}
		}
		else
		{
			ExtensionMethods.SwitchActive(pagePanel, false);
		}

		foreach (Achievements.AchievementTemplate template in achievements)
		{
			GameObject go = GameObject.Instantiate(SlotTemplate, Container.transform.position,
				Container.transform.rotation);
			// Passing false keeps the slot's local layout under the container.
			go.transform.SetParent(Container.transform, false);

			AchievementUIItem achievementUiItem = go.GetComponent<AchievementUIItem>();
			if (achievementUiItem != null)
			{
				// The item reads Achievement in its OnEnable, so it must be assigned before the
				// SetActive(true) below.
				achievementUiItem.Achievement = template;
			}


			go.gameObject.SetActive(true);
			uiAchievementItems.Add(go);
		}

		//Перкручиваем в начало
		ScrollRect scrollRect = GetComponentInChildren<ScrollRect>();
		if (scrollRect != null)
		{
			// 1 is the top of a vertical scroll view.
			scrollRect.verticalNormalizedPosition = 1f;
		}
	}

	public void PageForward()
	{
		int nextPage = Mathf.Min(pageCurrent + 1, pagesMax);
		if (nextPage != pageCurrent)
		{
			pageCurrent = nextPage;
			FillAchievementsList();
		}
	}

	public void PageBackward()
	{
		int previousPage = Mathf.Max(pageCurrent - 1, 1);
		if (previousPage != pageCurrent)
		{
			pageCurrent = previousPage;
			FillAchievementsList();
		}
	}
	
	public void SwitchShowClaimed()
	{
		hideClaimed = HideClaimedUI.isOn;
		FillAchievementsList();
	}

	public void Open()
	{
		SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("WindowAchievements");
		
		// If the toggle disagrees with the stored flag, only the toggle is changed here and the
		// list is not filled. Otherwise the list is filled directly.
		if (hideClaimed != HideClaimedUI.isOn)
		{
			HideClaimedUI.isOn = hideClaimed;
		}
		else
		{
			FillAchievementsList();
		}
	}

	public void Close()
	{
		SingletonObject<MainMenuWindowsBase>.Instance.GoMain(false);
	}

	public void UpdateReadyMarkers()
	{
		// Counts only achievement-type entries already in the dictionary that are reached but
		// unclaimed. Templates with no progress entry add nothing.
		var completedCount = AchievementsManager.Instance.Achievements.Values.Count(
			x => x.template.type == AchievementTemplate.AchType.achievement && x.CanTakeReward());
		foreach (var marker in rewardAvailableMarkers)
		{
			marker.SetCounter(completedCount);
		}
	}
}
