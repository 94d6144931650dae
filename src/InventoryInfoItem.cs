/*
 * Holds one owned inventory entry (an item definition plus count, slot, use flag, experience and
 * nested inner entries) and converts it to and from MiniJson dictionaries.
 * GetDataInJson/LoadDataFromJson form one pair, in which each inner entry is itself a JSON string
 * nested in the parent. GetData/LoadData form another pair, in which inner entries stay as nested
 * dictionaries. Loading resolves the item by id through InventoryManager's allItems and rebuilds
 * children with this entry as their parent. For ship entries, the elite methods score three areas
 * (upgrades, cosmetics, weapon levels) from the inner entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MiniJson;

using I2.Loc;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class InventoryInfoItem: ISerializableObjectJson
{
		public InventoryItem item;

		/// <summary>
		/// Not serialized by Unity; the JSON methods below persist it under "contains.items", keyed
		/// by each child's ItemId.
		/// </summary>
		[NonSerializedAttribute]
		public List<InventoryInfoItem> containsItems;

		/// <summary>
		/// Obscured types keep these values masked in memory; values read or written through them
		/// behave as plain ints and bools.
		/// </summary>
		public ObscuredBool isUsed = false;
		public ObscuredInt slot = 0;

		public ObscuredInt count = 0;

		/// <summary>
		/// Written and read under the "exp" key, while expa uses "expa"; the exp property maps only
		/// to expa.
		/// </summary>
		public ObscuredInt expOld = 0;
		public ObscuredInt expa = 0;

		public int maxCount = 1;

		/// <summary>
		/// Scratch dictionary that every save or load call replaces, so it reflects only the most
		/// recent call.
		/// </summary>
		protected Dictionary<string, object> data;

		protected const string ItemIdKey = "item.id";

		protected const string IsUsedKey = "item.used";
		protected const string SlotKey = "item.slot";

		protected const string itemSpecificDataKey = "item.data";

		protected const string CountKey = "count";
		protected const string MaxCountKey = "count.max";

		protected const string ExpKey = "exp";
		protected const string ExpaKey = "expa";

		protected const string ContainsItemsKey = "contains.items";


		/// <summary>
		/// Count is clamped to the range 0 to maxCount, so count 5 with maxCount 3 stores 3, and a
		/// negative count stores 0.
		/// </summary>
		public InventoryInfoItem(InventoryItem item, int count, int maxCount, InventoryInfoItem parent = null)
		{	
				this.ParentItem = parent;
				this.item = item;
				this.count = Mathf.Clamp(count, 0, maxCount);
				this.maxCount = maxCount;
				this.containsItems = new List<InventoryInfoItem>();
		}

		/// <summary>
		/// ParentItem is assigned before loading so any children built during the load can point
		/// back to this entry.
		/// </summary>
		public InventoryInfoItem(string jsonString, InventoryInfoItem parent = null)
		{
				this.ParentItem = parent;

				this.LoadDataFromJson(jsonString);
		}

		public InventoryInfoItem(object jsonList, InventoryInfoItem parent = null)
		{
				this.ParentItem = parent;

				this.LoadData(jsonList);
		}

		public int exp
		{
				get
				{
						return expa;
				}
				set
				{
						this.expa = value;
				}
		}

		public InventoryInfoItem ParentItem  { get; private set; }

		public string ItemId
		{
				get
				{
						return item == null ? string.Empty : item.id;
				}
		}

		public SlotTypes Slot
		{
				get
				{
						return (SlotTypes)(int)slot;
				}
				set
				{
						this.slot = (int)value;
				}
		}

		/// <summary>
		/// Defaults are left out to keep the output small: count and maxCount when they are 1, and
		/// both experience fields when they are 0. The loaders restore those defaults.
		/// </summary>
		public virtual string GetDataInJson()
		{
				this.data = new Dictionary<string, object>();
				Dictionary<string, object> dictionary = new Dictionary<string, object>();

				this.data[InventoryInfoItem.ItemIdKey] = this.ItemId;

				if (this.count != 1)
				{
						this.data[InventoryInfoItem.CountKey] = count;
				}

				if (this.maxCount != 1)
				{
						this.data[InventoryInfoItem.MaxCountKey] = maxCount;
				}

				if (this.expOld != 0)
				{
						this.data[InventoryInfoItem.ExpKey] = expOld;
				}
				if (this.expa != 0)
				{
						this.data[InventoryInfoItem.ExpaKey] = expa;
				}

				this.data[InventoryInfoItem.IsUsedKey] = isUsed;
				this.data[InventoryInfoItem.SlotKey] = slot;

				// An empty list writes no inner-items key, but a null list aborts the whole save
				// with an exception.
				if (this.containsItems != null && this.containsItems.Count > 0)
				{
						foreach(InventoryInfoItem ii in this.containsItems)
						{
								if(ii == null || ii.ItemId == string.Empty)
								{
										throw new Exception("Corrupted inner item in " + this.ItemId + "! Abort save!");
								}

								// Each child is stored as its own JSON string, so the parent's
								// JSON holds nested encoded strings. Dictionary.Add throws if two
								// children share an ItemId.
								dictionary.Add(ii.ItemId, ii.GetDataInJson());
						}

						this.data[InventoryInfoItem.ContainsItemsKey] = dictionary;
				}
				else if(this.containsItems == null)
				{
						throw new Exception("Corrupted inner item list in " + this.ItemId + "! Abort save!");
				}

				// Item definitions that implement ISerializableObjectJson also save their own
				// state, under "item.data".
				if (this.item is ISerializableObjectJson)
				{
						this.data[InventoryInfoItem.itemSpecificDataKey] = (this.item as ISerializableObjectJson).GetDataInJson();
				}

				return Json.Serialize(this.data);
		}

		/// <summary>
		/// Mirrors GetDataInJson but returns the dictionary itself, with children as nested
		/// dictionaries and no "item.data" entry.
		/// </summary>
		public object GetData()
		{
				this.data = new Dictionary<string, object>();
				Dictionary<string, object> dictionary = new Dictionary<string, object>();

				this.data[InventoryInfoItem.ItemIdKey] = this.ItemId;

				if (this.count != 1)
				{
						this.data[InventoryInfoItem.CountKey] = count;
				}

				if (this.maxCount != 1)
				{
						this.data[InventoryInfoItem.MaxCountKey] = maxCount;
				}

				if (this.expOld != 0)
				{
						this.data[InventoryInfoItem.ExpKey] = expOld;
				}
				if (this.expa != 0)
				{
						this.data[InventoryInfoItem.ExpaKey] = expa;
				}

				this.data[InventoryInfoItem.IsUsedKey] = isUsed;
				this.data[InventoryInfoItem.SlotKey] = slot;

				if (this.containsItems != null && this.containsItems.Count > 0)
				{
						foreach(InventoryInfoItem ii in this.containsItems)
						{
								if(ii == null || ii.ItemId == string.Empty)
								{
										throw new Exception("Corrupted inner item in " + this.ItemId + "! Abort save!");
								}

								dictionary.Add(ii.ItemId, ii.GetData());
						}

						this.data[InventoryInfoItem.ContainsItemsKey] = dictionary;
				}
				else if(this.containsItems == null)
				{
						throw new Exception("Corrupted inner item list in " + this.ItemId + "! Abort save!");
				}
				return this.data;
		}

		/// <summary>
		/// Expects dictionaries shaped as GetData produces them. A missing "item.id" key throws,
		/// and an id not found in allItems leaves item null, so ItemId becomes empty.
		/// </summary>
		public void LoadData(object obj)
		{
				this.data = obj as Dictionary<string, object>;

				item = SingletonObject<InventoryManager>.Instance.allItems.FirstOrDefault(i => i.id == this.data[ItemIdKey] as string);

				// A missing count means 1, matching the save side that omits count 1; missing
				// maxCount and experience keep their field initializers.
				if (this.data.ContainsKey(CountKey))
				{
						this.count = Convert.ToInt32(this.data[CountKey]);
				}
				else
				{
						this.count = 1;
				}

				if (this.data.ContainsKey(IsUsedKey))
				{
						this.isUsed = Convert.ToBoolean(this.data[IsUsedKey]);
				}

				if (this.data.ContainsKey(SlotKey))
				{
						this.slot = Convert.ToInt32(this.data[SlotKey]);
				}

				if (this.data.ContainsKey(MaxCountKey))
				{
						this.maxCount = Convert.ToInt32(this.data[MaxCountKey]);
				}

				if (this.data.ContainsKey(ExpKey))
				{
						this.expOld = Convert.ToInt32(this.data[ExpKey]);
				}
				if (this.data.ContainsKey(ExpaKey))
				{
						this.expa = Convert.ToInt32(this.data[ExpaKey]);
				}

				// The list is always recreated, so reloading an existing entry discards its
				// previous children instead of merging with them.
				this.containsItems = new List<InventoryInfoItem>();
				if (this.data.ContainsKey(ContainsItemsKey))
				{
						foreach (var p in this.data[ContainsItemsKey] as Dictionary<string, object>)
						{
								this.containsItems.Add(new InventoryInfoItem(p.Value, this));
						}
				}
		}

		/// <summary>
		/// Counterpart of GetDataInJson, so each child value must be a JSON string, which is why it
		/// is cast with "as string" before recursing.
		/// </summary>
		public virtual void LoadDataFromJson(string jsonData)
		{
				this.data = Json.Deserialize(jsonData) as Dictionary<string, object>;

				item = SingletonObject<InventoryManager>.Instance.allItems.FirstOrDefault(i => i.id == this.data[ItemIdKey] as string);

				if (this.data.ContainsKey(CountKey))
				{
						count = Convert.ToInt32(this.data[CountKey]);
				}
				else
				{
						count = 1;
				}

				if (this.data.ContainsKey(IsUsedKey))
				{
						isUsed = Convert.ToBoolean(this.data[IsUsedKey]);
				}

				if (this.data.ContainsKey(SlotKey))
				{
						slot = Convert.ToInt32(this.data[SlotKey]);
				}

				if (this.data.ContainsKey(MaxCountKey))
				{
						this.maxCount = Convert.ToInt32(this.data[MaxCountKey]);
				}

				if (this.data.ContainsKey(ExpKey))
				{
						this.expOld = Convert.ToInt32(this.data[ExpKey]);
				}
				if (this.data.ContainsKey(ExpaKey))
				{
						this.expa = Convert.ToInt32(this.data[ExpaKey]);
				}

				// Item-specific state is loaded into the shared item definition object, not into
				// this entry.
				if (this.data.ContainsKey(itemSpecificDataKey) && this.item is ISerializableObjectJson)
				{
						(this.item as ISerializableObjectJson).LoadDataFromJson(this.data[itemSpecificDataKey] as string);
				}

				this.containsItems = new List<InventoryInfoItem>();
				if (this.data.ContainsKey(ContainsItemsKey))
				{
						foreach (var p in this.data[ContainsItemsKey] as Dictionary<string, object>)
						{
								this.containsItems.Add(new InventoryInfoItem(p.Value as string, this));
						}
				}
		}

		/// <summary>
		/// Variant used to add extra entries: children that are null or have an empty id are
		/// skipped instead of aborting. A null list is not treated as an error here.
		/// </summary>
		public virtual string GetDataInJson(InventoryInfoItem[] fakeItems)
		{
				this.data = new Dictionary<string, object>();
				Dictionary<string, object> dictionary = new Dictionary<string, object>();

				this.data[InventoryInfoItem.ItemIdKey] = this.ItemId;

				if (this.count != 1)
				{
						this.data[InventoryInfoItem.CountKey] = count;
				}

				if (this.maxCount != 1)
				{
						this.data[InventoryInfoItem.MaxCountKey] = maxCount;
				}

				if (this.expOld != 0)
				{
						this.data[InventoryInfoItem.ExpKey] = expOld;
				}
				if (this.expa != 0)
				{
						this.data[InventoryInfoItem.ExpaKey] = expa;
				}

				this.data[InventoryInfoItem.IsUsedKey] = isUsed;
				this.data[InventoryInfoItem.SlotKey] = slot;

				if (this.containsItems != null && this.containsItems.Count > 0)
				{
						foreach (InventoryInfoItem ii in this.containsItems)
						{
								if (ii == null || ii.ItemId == string.Empty)
								{
										continue;
								}
								else
								{
										dictionary.Add(ii.ItemId, ii.GetDataInJson());
								}
						}
						// Extra entries are merged into the same id-keyed dictionary, and only
						// when real children exist. An extra entry whose id matches a real child
						// makes Add throw.
						if ((fakeItems != null) && (fakeItems.Length > 0))
						{
								foreach (InventoryInfoItem fake in fakeItems)
								{
										if (fake == null || fake.ItemId == string.Empty)
										{
												continue;
										}
										else
										{
												dictionary.Add(fake.ItemId, fake.GetDataInJson());
										}
								}
						}

						this.data[InventoryInfoItem.ContainsItemsKey] = dictionary;
				}

				if (this.item is ISerializableObjectJson)
				{
						this.data[InventoryInfoItem.itemSpecificDataKey] = (this.item as ISerializableObjectJson).GetDataInJson();
				}

				return Json.Serialize(this.data);
		}

		public InventoryInfoItem GetInsideItem(InventoryItem searchitem)
		{
				return containsItems.FirstOrDefault(x => x.item.id == searchitem.id);
		}

		public InventoryInfoItem GetUsedItem(ItemTypeEnum itemtype)
		{
				return containsItems.FirstOrDefault(x => x.item.itemType == itemtype && x.isUsed);
		}

		public bool IsEliteShip()
		{
				return IsEliteSubsystems() && IsEliteCustomize() && IsEliteWeapon();
		}

		/// <summary>
		/// Averages the three area scores and caps the result at 100. For example, subsystems 0.5,
		/// camo only 0.34 and weapons 0 average to 0.28, which truncates to about 28 percent.
		/// </summary>
		public int GetElitePercent()
		{
				return Math.Min((int)(100 * ((GetEliteSubsystems() + GetEliteCustomize() + GetEliteWeapon()) / 3f)), 100);
		}

		public bool IsEliteSubsystems()
		{
				return GetEliteSubsystems() >= 1 ? true : false;
		}

		/// <summary>
		/// Sums the counts of Upgrade children against four upgrades each at subsystemMaxLevel+1
		/// levels. With subsystemMaxLevel 4 the maximum is 20, so a total of 10 scores 0.5.
		/// Non-ship items score 0.
		/// </summary>
		float GetEliteSubsystems()
		{
				if (this.item is ShipInventoryItem)
				{
						ShipInventoryItem ship = this.item as ShipInventoryItem;
						int res = containsItems.Where(x => x.item.itemType == ItemTypeEnum.Upgrade).Sum(x => (int)x.count);
						return res / ((float)(ship.subsystemMaxLevel + 1) * 4);
				}

				return 0;
		}

		public bool IsEliteCustomize()
		{
				return GetEliteCustomize() >= 1f;
		}

		/// <summary>
		/// Weights are 0.34 for camo and 0.33 each for horn and flag, so all three are needed to
		/// reach the threshold of 1 checked by IsEliteCustomize.
		/// </summary>
		float GetEliteCustomize()
		{
				if (this.item is ShipInventoryItem)
				{
						float res = 0;
						if (containsItems.Any(x => x.item.itemType == ItemTypeEnum.Camo))
								res += 0.34f;
						if (containsItems.Any(x => x.item.itemType == ItemTypeEnum.Horn))
								res += 0.33f;
						if (containsItems.Any(x => x.item.itemType == ItemTypeEnum.Flag))
								res += 0.33f;
						return res;
				}

				return 0;
		}

		public bool IsEliteWeapon()
		{
				return GetEliteWeapon() >= 1f;
		}

		/// <summary>
		/// Each weapon slot contributes its level divided by subsystemMaxLevel, weighted by 0.34,
		/// 0.33 and 0.33. With max level 5 and only the first slot at level 5, the result is 0.34.
		/// </summary>
		float GetEliteWeapon()
		{
				if (this.item is ShipInventoryItem)
				{
						ShipInventoryItem ship = this.item as ShipInventoryItem;
						float result = 0;
						result += 0.34f * GetOneWeaponElite(SlotTypes.first) / ship.subsystemMaxLevel;
						result += 0.33f * GetOneWeaponElite(SlotTypes.second) / ship.subsystemMaxLevel;
						result += 0.33f * GetOneWeaponElite(SlotTypes.third) / ship.subsystemMaxLevel;
						return result;

				}
				return 0;
		}

		/// <summary>
		/// A weapon's level is read from the count of its first inner entry. The highest such count
		/// among weapons in the given slot wins, and 0 is returned if none match.
		/// </summary>
		int GetOneWeaponElite(SlotTypes slotType)
		{
				int lvl = 0;
				foreach (var i in containsItems)
				{
						if ((i.item is Weapon) && i.Slot == slotType)
						{
								if ((i.containsItems.Count > 0) && i.containsItems[0].count > lvl)
										lvl = i.containsItems[0].count;
						}
				}
				return lvl;
		}
}
