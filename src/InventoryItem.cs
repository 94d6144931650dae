/*
 * Scene component defining one item: its id, type and icon, with a display name either localized
 * under "items/" or shown as given.
 */
using UnityEngine;

using I2.Loc;


public class InventoryItem: MonoBehaviour
{
		public string id;

		public ItemTypeEnum itemType;

		public bool isLocalizationName;

		public string nameKey = string.Empty;

		public Sprite Icon;

		public InventoryItem()
		{
		}

		public string DisplayName
		{
				get
				{
						return isLocalizationName ? ScriptLocalization.Get("items/" + nameKey) : nameKey;
				}
		}

		public virtual Sprite GetIcon()
		{
				return Icon;
		}
}
