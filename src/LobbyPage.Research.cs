/*
 * Drives the lobby's research tab: a list of invention cards, a panel of product upgrades and a
 * panel of per-zombie level-ups. Invention cards are keyed by their sell button in
 * inventionSellBttnDic, and zombie cards by their level-up button in zomFirmLvUpBttnDic. The
 * shared flag isInventionAllMax is cleared during the invention refresh and then read to decide
 * whether the gem pick button is offered. The firming initialisers build or refresh each card,
 * then attach UniRx click subscriptions that are disposed when OnDisposed fires. OnAddMoney
 * re-runs the button refreshes while the matching panel is visible, and a button is enabled only
 * when up.Gem or up.Gold covers the cost from App.GameData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UniRx;

public partial class LobbyPage : App.Page
{
	#region  Inventions

	#region UI Methods

	/// <summary>
	/// Makes two passes over the same card list: the first hides level-0 cards and refreshes the
	/// rest, and the second places every card by its rank in acquisition order. isInventionAllMax
	/// is cleared either here for a level-0 card or inside inventionUIRefresh for a card below max,
	/// so it has to be reset before the first pass.
	/// </summary>
	void inventionListRefresh()
	{
		GameData gd = App.GameData;
		// The keys are copied into a list so both passes visit the cards in the same order and can
		// index them.
		var invenList = new List<Button>(inventionSellBttnDic.Keys);

		// Assumed true until a card proves otherwise; inventionPickButtonRefresh reads it after
		// both passes.
		isInventionAllMax = true;

		for (int i = 0; i < invenList.Count; i++)
		{
			Button s = invenList[i];
			UIInventionItem item = inventionSellBttnDic[s];

			eInvention type = item.Type;
			int lv = up.InventionLevelDic[type];

			// 레벨 0 인 아이템은 비활성화 후 정렬에서 맨 뒤로 넘김
			if (lv == 0)
			{
				item.transform.SetAsLastSibling();
				item.gameObject.SetActive(false);

				isInventionAllMax = false;
			}
			else
			{
				item.gameObject.SetActive(true);
				// 최신 인벤션 정보를 불러옴
				inventionUIRefresh(item);
			}
		}

		// 획득 순 정렬
		var orderByDate = new List<eInvention>(up.InventionDateDic.Keys);
		// Comparing date2 against date1 sorts newest first: if A was acquired before B, B gets
		// rank 0 and A gets rank 1.
		orderByDate.Sort((key1, key2) =>
		{
			DateTime date1 = up.InventionDateDic[key1];
			DateTime date2 = up.InventionDateDic[key2];

			return date2.CompareTo(date1);
		});

		// Linear search that returns the rank of a type in orderByDate, or -1 when that type has
		// no acquisition date.
		Func<eInvention, int> getSortIndex = type =>
		{
			for (int i = 0; i < orderByDate.Count; i++)
			{
				if (orderByDate[i] == type)
				{
					return i;
				}
			}

			return -1;
		};

		// 획득 순으로 아이템 정렬
		for (int i = 0; i < invenList.Count; i++)
		{
			Button s = invenList[i];
			UIInventionItem item = inventionSellBttnDic[s];

			eInvention type = item.Type;
			int lv = up.InventionLevelDic[type];

			int sortIndex = getSortIndex(type);
			// The rank becomes the card's position among its siblings, so recently acquired
			// inventions appear at the top.
			item.transform.SetSiblingIndex(sortIndex);
		}

		// 인벤션슬롯 수, all max 여부에 따라 인벤션 뽑기 버튼 활성화 여부 결정
		inventionPickButtonRefresh();

		// The empty text is driven by the player's active invention count, not by how many cards
		// ended up visible.
		int activeCount = up.GetActiveInventionCount();

		if (activeCount == 0)
		{
			bind.InventionUI.EmptyText.SetActive(true);
		}
		else
		{
			bind.InventionUI.EmptyText.SetActive(false);
		}
	}
	/// <summary>
	/// Writes the active slot count into language format 500001. When every invention is at max,
	/// the mask is shown and neither the price nor the button state is touched. Otherwise the pick
	/// price is shown, and the button is enabled only when gems are at least that price; if not, it
	/// is greyed.
	/// </summary>
	void inventionPickButtonRefresh()
	{
		GameData gd = App.GameData;

		int activeCount = up.GetActiveInventionCount();

		var maxLevelMask = bind.InventionUI.InventionMaxLevelMask;
		var invenPickBttn = bind.InventionUI.AddInvention;

		bind.InventionUI.SlotCount.text = string.Format(App.Lang.Word(500001), activeCount);

		if (isInventionAllMax)
		{
				maxLevelMask.SetActive(true);
		}
		else
		{
			maxLevelMask.SetActive(false);

			int cost = gd.InventionPickGemCost;
			// The "#,###" pattern adds digit grouping, for example 1500 becomes "1,500".
			bind.InventionUI.InventionCost.text = $"{cost:#,###}";

			if (up.Gem.Value >= cost)
			{
				invenPickBttn.enabled = true;
				invenPickBttn.image.color = enableColor;
			}
			else
			{
				invenPickBttn.enabled = false;
				invenPickBttn.image.color = Color.gray;
			}
		}
	}
	#endregion

	#region Invention Modification Methods
	/// <summary>
	/// Weighted draw over the inventions that are not yet at max. Each candidate's base weight is
	/// summed into maxValue, and rand falls in [0, maxValue]. The shuffled candidates are then
	/// walked while adding their weights, and the first one whose running total reaches rand is
	/// returned. Example: A=10 and B=30 shuffled to B, A give maxValue 40; rand 25 returns B (25
	/// &lt;= 30), and rand 35 returns A (35 &lt;= 40).
	/// </summary>
	eInvention getRandomInvention()
	{
		var data = App.GameData.InventionPickBasePercentDic;
		var basePercentDic = new Dictionary<eInvention, int>();

		int maxValue = 0;

		foreach (var key in data.Keys)
		{
			// 이미 뽑았으나 레벨업 시키지 않은 인벤션은 확률에 포함
			if (!isInventionMaxLevel(key))
			{
				basePercentDic.Add(key, data[key]);
				maxValue += data[key];
			}
		}

		// Reseeds Unity's shared generator from the current tick count, truncated to int, before
		// every draw.
		UnityEngine.Random.InitState((int)DateTime.UtcNow.Ticks);
		float rand = UnityEngine.Random.value * maxValue;

		var orderBy = new List<eInvention>(basePercentDic.Keys);
		// A random key for each item shuffles the order so the cumulative walk below does not
		// favour the dictionary order.
		orderBy = orderBy.OrderBy(item => UnityEngine.Random.value).ToList();

		int compareValue = 0;

		foreach (var key in orderBy)
		{
			compareValue += basePercentDic[key];

			if (rand <= compareValue)
			{
				return key;
			}
		}

		// Fallback for float edge cases. The pick never draws with every invention at max, when
		// orderBy would be empty.
		return orderBy[0];
	}
	/// <summary>
	/// Fills one invention card. The name uses the language key equal to the enum value and the
	/// description uses that key plus 1. The factor is read from the level table at the current
	/// level. Rewriting "{0}" to "{0:##0.#}" shows at most one decimal, so 7.5 stays "7.5" and 10
	/// shows "10". A card below max clears the shared isInventionAllMax flag.
	/// </summary>
	void inventionUIRefresh(UIInventionItem itemInfo)
	{
		GameData gd = App.GameData;

		eInvention type = itemInfo.Type;
		int lv = up.InventionLevelDic[type];

		int langKey = (int)type;

		itemInfo.Name.text = App.Lang.Word(langKey);
		string desc = App.Lang.Word(langKey + 1);
		float inventionValue = gd.InventionDic[type].Value[lv].Factor;
		desc = desc.Replace("{0}", "{0:##0.#}");
		itemInfo.InventionDiscript.text = string.Format(desc, inventionValue);

		Action NotMaxLevel = () =>
		{
			itemInfo.IsMaxLevel = false;
			itemInfo.Level.text = lv.ToString();
		};

		Action MaxLevel = () =>
		{
			itemInfo.IsMaxLevel = true;
			itemInfo.Level.text = "MAX";
		};

		if (!isInventionMaxLevel(type))
		{
			NotMaxLevel();
			isInventionAllMax = false;
		}
		else
		{
			MaxLevel();
		}

		// The sell price displayed is the refund for the card's current level.
		int sellPrice = getInventionSellPrice(type, lv);
		itemInfo.SellPrice.text = sellPrice.ToString();
	}
	/// <summary>
	/// The refund is half of the pick gem cost times the level, truncated. With a cost of 100 and
	/// level 3, the refund is 150. With a cost of 25 and level 1, 12.5 truncates to 12.
	/// </summary>
	int getInventionSellPrice(eInvention type, int lv)
	{
		int cost = App.GameData.InventionPickGemCost * lv;
		cost = (int)(cost * 0.5);
		return cost;
	}
	/// <summary>
	/// Most inventions count as max when the current level equals the number of entries in their
	/// level table, and AddAttCount uses its fixed cap instead. Only exact equality counts as max.
	/// </summary>
	bool isInventionMaxLevel(eInvention type)
	{
		int maxLevel = App.GameData.InventionDic[type].Value.Count;
		int currLevel = up.InventionLevelDic[type];

		// 공격 횟수 인벤션은 최대레벨 10 고정
		if (type == eInvention.AddAttCount)
		{
			if (currLevel == 10)
			{
				return true;
			}
		}
		else
		{
			if (currLevel == maxLevel)
			{
				return true;
			}
		}

		return false;
	}
	#endregion
	#endregion

	#region  Firming

	// Firming product
	void initializeResearchProductUI()
	{
		// load UI item
		var items = bind.FirmingProductUI.Item;

		// Each card is refreshed first so that item.IsMaxLevel is known before deciding whether to
		// subscribe; non-Overload cards already at max get no click handler. Both branches attach
		// the same handler, which reads the level and cost at click time and hands them to
		// levelUpProductFactor.
		GameData gd = App.GameData;

		for (int i = 0; i < items.Length; i++)
		{
			UIFirmingProductItem item = items[i];

			// Set Item UI
			productUIRefresh(item);

			// Overload always reports max level in productUIRefresh, so it needs its own branch to
			// still receive a click handler.
			if (!item.IsMaxLevel && item.Itemtype != eProductFirmType.Overload)
			{
				var subs = item.LevelUpBttn.OnClickAsObservable().Subscribe(_=>
				{
					// get cost
					int lv = up.ProductLevelDic[item.Itemtype];
					// The cost is looked up at click time from the current level, so it reflects
					// any levels gained since setup.
					long cost = getProductLevelUpCost(item.Itemtype, lv);

					if (!levelUpProductFactor(item.Itemtype, cost))
					{
						return;
					}
				});

				OnDisposed.SubscribeOnce(subs.Dispose);
			}
			else if (item.Itemtype == eProductFirmType.Overload)
			{
				var subs = item.LevelUpBttn.OnClickAsObservable().Subscribe(_=>
				{
					// get cost
					int lv = up.ProductLevelDic[item.Itemtype];
					long cost = getProductLevelUpCost(item.Itemtype, lv);

					if (!levelUpProductFactor(item.Itemtype, cost))
					{
						return;
					}
				});

				OnDisposed.SubscribeOnce(subs.Dispose);
			}
		}

		// UI Broadcaster: refresh growth button interaction when gold added
		var s = OnAddMoney.Subscribe(() =>
		{
			// Gold changes re-render the product buttons only while this panel is shown.
			if (bind.FirmingProductUI.gameObject.activeSelf)
			{
				productLevelUpButtonRefresh();
			}
		});

		OnDisposed.SubscribeOnce(s);
	}
	/// <summary>
	/// Re-renders every product card, then sets its button state. A non-Overload card at max is
	/// only disabled. Any other non-Overload card is enabled when gems cover the cost. Overload
	/// also needs its cool-down entry in up.CoolTimeDic to be earlier than App.CurrentTime.
	/// Disabled cards that fail these checks are greyed out.
	/// </summary>
	void productLevelUpButtonRefresh()
	{
		var items = bind.FirmingProductUI.Item;
		GameData gd = App.GameData;

		for (int i = 0; i < items.Length; i++)
		{
			UIFirmingProductItem item = items[i];

			int lv = up.ProductLevelDic[item.Itemtype];

			long cost = getProductLevelUpCost(item.Itemtype, lv);

			// Set Item UI
			productUIRefresh(item);

			if (item.IsMaxLevel && item.Itemtype != eProductFirmType.Overload)
			{
				item.LevelUpBttn.enabled = false;
			}
			else if (item.Itemtype != eProductFirmType.Overload)
			{
				if (up.Gem.Value >= cost)
				{
					item.LevelUpBttn.enabled = true;
					item.LevelUpBttn.image.color = enableColor;
				}
				else
				{
					item.LevelUpBttn.image.color = Color.gray;
					item.LevelUpBttn.enabled = false;
				}
			}
			else if (item.Itemtype == eProductFirmType.Overload)
			{
				if (up.Gem.Value >= cost && up.CoolTimeDic[eCoolTime.Overload] < App.CurrentTime)
				{
					item.LevelUpBttn.enabled = true;
					item.LevelUpBttn.image.color = enableColor;
				}
				else
				{
					item.LevelUpBttn.image.color = Color.gray;
					item.LevelUpBttn.enabled = false;
				}
			}
		}
	}
	/// <summary>
	/// For each product type, reads the row at the current level and the next row from ProductDic,
	/// ProductAutoDic or UpgradeChanceDic. A card is max when lv + 1 equals the table's row count,
	/// meaning row lv is the last one, and the next value is then taken as 0. The level-up text
	/// shows next minus current: for example, MaxZombieCount 20 now and 25 next is shown as 5
	/// through format 300014.
	/// </summary>
	void productUIRefresh(UIFirmingProductItem b)
	{
		GameData gd = App.GameData;

		int lv = up.ProductLevelDic[b.Itemtype];

		float currValue = 0;
		float levelUpValue = 0;

		int accLv = up.AccountLevel;

		bool isMaxLevel = false;

		long cost = getProductLevelUpCost(b.Itemtype, lv);

		switch (b.Itemtype)
		{
			case eProductFirmType.MaxZombieInven:
				// Example: with 10 rows in ProductDic, level 9 is the last row and counts as max.
				isMaxLevel = (lv + 1) == gd.ProductDic.Count;
				currValue = gd.ProductDic[lv].MaxZombieCount;
				levelUpValue = isMaxLevel ? 0 : gd.ProductDic[lv + 1].MaxZombieCount;

				b.ItemValue.text = string.Format(App.Lang.Word(300012), currValue);
				b.LevelUpValue.text = string.Format(App.Lang.Word(300014), (levelUpValue - currValue));
				break;
			case eProductFirmType.NewbieReduceProductTime:
				isMaxLevel = (lv + 1) == gd.ProductDic.Count;
				currValue = gd.ProductDic[lv].ReduceProductTime;
				levelUpValue = isMaxLevel ? 0 : gd.ProductDic[lv + 1].ReduceProductTime;

				b.ItemValue.text = string.Format("- {0} %", currValue);
				b.LevelUpValue.text = string.Format("- {0} %", (levelUpValue - currValue));
				break;
			case eProductFirmType.MaxNewbieStack:
				isMaxLevel = (lv + 1) == gd.ProductDic.Count;
				currValue = gd.ProductDic[lv].MaxStackCount;
				levelUpValue = isMaxLevel ? 0 : gd.ProductDic[lv + 1].MaxStackCount;

				b.ItemValue.text = string.Format(App.Lang.Word(300032), currValue);
				b.LevelUpValue.text = string.Format(App.Lang.Word(300034), (levelUpValue - currValue));
				break;
			case eProductFirmType.AutoCompositeTime:
				// Level 0 means the automation is not yet acquired, so the locked texts are shown
				// and no table row is read.
				if (lv > 0)
				{
					isMaxLevel = (lv + 1) == gd.ProductAutoDic.Count;
					currValue = gd.ProductAutoDic[lv].AutoCompositeTime;
					levelUpValue = isMaxLevel ? 0 : gd.ProductAutoDic[lv + 1].AutoCompositeTime;

					b.ItemValue.text = string.Format(App.Lang.Word(300042), currValue);
					// The time difference is negated so that a shorter time reads as a gain: 30
					// now and 25 next shows 5.
					b.LevelUpValue.text = string.Format(App.Lang.Word(300044), -(levelUpValue - currValue));

					// 신병 합성 자동화 최초 획득시 트리거 활성화
					if (lv == 1)
					{
						// 활성 상태의 경우 컨텐츠 문구 대체
						b.Title.text = App.Lang.Word(300040);
						b.Discript.text = App.Lang.Word(300043);

						bind.AutoCompositeBttn.gameObject.SetActive(true);
					}
				}
				else
				{
					b.ItemValue.text = "-";

					// 비활성 상태의 경우 컨텐츠 문구 대체
					b.Title.text = App.Lang.Word(300045);
					b.Discript.text = App.Lang.Word(300046);
					b.LevelUpValue.text = App.Lang.Word(300047);
				}
				break;
			case eProductFirmType.AutoProductTime:
				if (lv > 0)
				{
					isMaxLevel = (lv + 1) == gd.ProductAutoDic.Count;
					currValue = gd.ProductAutoDic[lv].AutoProductTime;
					levelUpValue = isMaxLevel ? 0 : gd.ProductAutoDic[lv + 1].AutoProductTime;

					b.ItemValue.text = string.Format(App.Lang.Word(300052), currValue);
					b.LevelUpValue.text = string.Format(App.Lang.Word(300054), -(levelUpValue - currValue));

					// 신병 자동 생산 최초 획득시 트리거 활성화
					if (lv == 1)
					{
						// 활성 상태의 경우 컨텐츠 문구 대체
						b.Title.text = App.Lang.Word(300050);
						b.Discript.text = App.Lang.Word(300053);

						bind.AutoProductBttn.gameObject.SetActive(true);
					}
				}
				else
				{
					b.ItemValue.text = "-";

					// 비활성 상태의 경우 컨텐츠 문구 대체
					b.Title.text = App.Lang.Word(300055);
					b.Discript.text = App.Lang.Word(300056);
					b.LevelUpValue.text = App.Lang.Word(300057);
				}
				break;
			case eProductFirmType.UpgradeChance:
				isMaxLevel = (lv + 1) == gd.UpgradeChanceDic.Count;
				currValue = gd.UpgradeChanceDic[lv].UpgradeChance;
				levelUpValue = isMaxLevel ? 0 : gd.UpgradeChanceDic[lv + 1].UpgradeChance;

				b.ItemValue.text = string.Format("{0} %", currValue);
				b.LevelUpValue.text = string.Format("+ {0} %", (levelUpValue - currValue));
				break;
			case eProductFirmType.Overload:
				// Overload has no levels, so it is marked max to display "MAX". Its cost is
				// written here because the later cost branch is reserved for non-max cards.
				isMaxLevel = true;

				b.LevelUpCost.text = cost.ToString();
				break;
			default:
				break;
		}

		b.Level.text = isMaxLevel ? "MAX" : lv.ToString();
		b.IsMaxLevel = isMaxLevel;

		if (!isMaxLevel && b.Itemtype != eProductFirmType.Overload)
		{
			b.MaxLevelMask.SetActive(false);
			b.LevelUpCost.text = cost.ToString();
		}
		else if (b.Itemtype == eProductFirmType.Overload)
		{
			// 오버로드 컨텐츠는 35레벨 이상부터 활성화
			if (accLv >= 35)
			{
				b.gameObject.SetActive(true);
			}
			else
			{
				b.gameObject.SetActive(false);
			}
		}
		else
		{
			b.MaxLevelMask.SetActive(true);
		}
	}
	/// <summary>
	/// Returns the price of going from lv to lv + 1, taken from the row at the current level; any
	/// other type costs 0.
	/// </summary>
	long getProductLevelUpCost(eProductFirmType type, int lv)
	{
		GameData gd = App.GameData;

		switch (type)
		{
			case eProductFirmType.MaxZombieInven:
				return gd.ProductDic[lv].MZCGemCost;
			case eProductFirmType.NewbieReduceProductTime:
				return gd.ProductDic[lv].RPTGemCost;
			case eProductFirmType.MaxNewbieStack:
				return gd.ProductDic[lv].MSCGemCost;
			case eProductFirmType.AutoCompositeTime:
				// 레벨이 1일 때 비용 삼품이 Auto 리스트의 첫 번째
				return gd.ProductAutoDic[lv].GemCost;
			case eProductFirmType.AutoProductTime:
				// 레벨이 1일 때 비용 산품이 Auto 리스트의 첫 번째
				return gd.ProductAutoDic[lv].GemCost;
			case eProductFirmType.UpgradeChance:
				return gd.UpgradeChanceDic[lv].GemCost;
			case eProductFirmType.Overload:
				return gd.OverloadGemCost;
			default:
				return 0;
		}
	}
	/// <summary>
	/// Coroutine that raises CommonResources.IsInOverloadProcess and counts up.OverloadRemainTime
	/// down by each frame's delta until it reaches zero. Because Time.deltaTime follows the time
	/// scale, pausing the scale also pauses the countdown. Afterwards it clears the flag, stops the
	/// animation, saves, and shows splash 300078. If BGM is allowed, it waits until the current
	/// track finishes or stops playing, then switches to the looping "Lobby" track.
	/// </summary>
	IEnumerator executeOverload()
	{
		CommonResources.IsInOverloadProcess = true;

		bind.NewbieButtonAni.SetBool("Overclock", true);

		while (up.OverloadRemainTime > TimeSpan.Zero)
		{
			up.OverloadRemainTime -= TimeSpan.FromSeconds(Time.deltaTime);
			yield return null;
		}
		
		CommonResources.IsInOverloadProcess = false;

		bind.NewbieButtonAni.SetBool("Overclock", false);
		up.SaveAllData();

		App.ShowSplash(App.Lang.Word(300078));
		if (App.Sound.Bgm.AllowBGM)
		{
			while (App.Sound.Bgm.TrackProcess < 1 && App.Sound.Bgm.IsPlaying)
			{
				yield return null;
			}

			App.Sound.Bgm.Change("Lobby", 0.5f, true);
			App.Sound.Bgm.Loop = true;
		}
	}

	// Firming zombie
	void initializeResearchZombieUI()
	{
		// load UI item
		var item = bind.FirmingZombieUI.Item.gameObject;
		// The template card's parent becomes the container for every copy.
		var parentT = item.transform.parent;

		// Zombie data
		GameData gd = App.GameData;

		// instantiate item to parent
		var zomIDs = new List<int>(up.ZombieLevelDic.Keys);
		// Sorting the IDs makes the cards get created in ascending ID order.
		zomIDs.Sort();

		for (int i = 0; i < zomIDs.Count; i++)
		{
			GameObject itemCopy = null;

			// 첫번째 아이템은 복사하지않고 부모 밑에 있는것을 사용
			if (i > 0)
			{
				itemCopy = Instantiate(item);
				itemCopy.name = string.Format("Firm Item {0}", i);

				// Copies are reparented under the template's parent and their scale is reset to
				// one, since reparenting can change the local scale.
				itemCopy.transform.SetParent(parentT);
				itemCopy.transform.localScale = Vector3.one;
			}
			else
			{
				itemCopy = item;
			}

			UIFirmingZombieItem itemInfo = itemCopy.GetComponent<UIFirmingZombieItem>();

			itemInfo.ID = zomIDs[i];
			itemInfo.NameID = gd.ZombieDic[zomIDs[i]].NameID;

			firmingZombieUIRefresh(itemInfo);

			// buttonDic 에 추가
			zomFirmLvUpBttnDic.Add(itemInfo.LevelUpBttn, itemInfo);
		}

		// Subscribe each item
		var firmZomList = new List<Button>(zomFirmLvUpBttnDic.Keys);

		for (int i = 0; i < firmZomList.Count; i++)
		{
			Button s = firmZomList[i];
			UIFirmingZombieItem itemInfo = zomFirmLvUpBttnDic[s];
			int zomID = itemInfo.ID;

			adjustIconPosition(itemInfo);

			// 가용 최고 레벨에 도달시 구독 종료
			if (!itemInfo.IsMaxLevel)
			{
				// The cost is read from the current level's row at click time. Once a level-up
				// succeeds and the zombie reaches 101, its trait area appears and the card grows
				// taller, so the cards are laid out again.
				var subs = s.OnClickAsObservable().First().Repeat().Subscribe(_ =>
				{
					int lv = up.ZombieLevelDic[zomID];

					//Increase Zombie attack power when 1 by level is increased
					long upgradeCost = gd.ZombieDic[zomID].LevelProperty[lv].LevelUpCost;

					if (!levelUpZombieLevel(zomID, upgradeCost))
					{
						return;
					}

					// 레벨 101이 되었을 때 카드 위치 변경
					if (up.ZombieLevelDic[zomID] == 101)
					{
						orderFirmingZombieUI();
					}
				});

				OnDisposed.SubscribeOnce(subs.Dispose);
			}

			var subscription = itemInfo.TraitChangeButton.OnClickAsObservable().First().Repeat().Subscribe(_ =>
			{
				// 잠금 완료시 특성변경 불가
				if (up.ZombieTraitLockDic[zomID])
				{
					return;
				}

				int lv = up.ZombieLevelDic[zomID];
				// The trait tier is the level divided by 100 and truncated: level 250 gives tier
				// 2, and anything below 100 gives 0, which ignores the click.
				int traitLv = (int)(lv * 0.01);

				if (traitLv == 0)
				{
					return;
				}

				// 현재 레벨에 해당하는 젬코스트 로드
				int cost = App.GameData.TraitGemCostDic[traitLv].GemCost;

				if (!changeZombieTrait(zomID, cost))
				{
					return;
				}
			});

			OnDisposed.SubscribeOnce(subscription.Dispose);

			// 특성 잠김 완료시 특성 변경 버튼 막아 놓음
			if (up.ZombieTraitLockDic[zomID])
			{
				itemInfo.LockTraitChange();
			}
			else
			{
				itemInfo.UnlockTraitChange();
				zombieLevelUpButtonRefresh();
			}

			var traitLockButton = itemInfo.TraitLockButton;

			var sub = traitLockButton.OnClickAsObservable().First().Repeat().Subscribe(_ =>
			{
				bool isLock = up.ZombieTraitLockDic[zomID];
				// Flips the lock in player data; the branches below bring the button and sound in
				// line with the new value.
				up.ZombieTraitLockDic[zomID] = !isLock;

				if (up.ZombieTraitLockDic[zomID])
				{
					itemInfo.LockTraitChange();
					// 잠금 효과음 출력
					App.Sound.Fx.Play(eSFXType.UI, "UI_ZombieLock");
				}
				else
				{
					itemInfo.UnlockTraitChange();
					zombieLevelUpButtonRefresh();
					// 잠금 해제 효과음 출력
					App.Sound.Fx.Play(eSFXType.UI, "UI_ZombieUnlock");
				}
			});

			OnDisposed.SubscribeOnce(sub.Dispose);
		}

		// UI Broadcaster: refresh growth button interaction when gold added
		var addMoneySubs = OnAddMoney.Subscribe(() =>
		{
			if (bind.FirmingZombieUI.gameObject.activeSelf)
			{
				zombieLevelUpButtonRefresh();
			}
		});

		OnDisposed.SubscribeOnce(addMoneySubs);

		// 기본 UI 정렬
		orderFirmingZombieUI();
	}
	/// <summary>
	/// Cards whose ID is above up.MaxGradeZombieID are hidden. Visible cards are refreshed, and
	/// their level-up button is enabled when gold covers the current level's cost. Above level 100,
	/// the trait button starts greyed and disabled; it is coloured when gems cover the tier cost,
	/// but it only becomes clickable when the trait is unlocked.
	/// </summary>
	void zombieLevelUpButtonRefresh()
	{
		var firmZomList = new List<Button>(zomFirmLvUpBttnDic.Keys);
		for (int i = 0; i < firmZomList.Count; i++)
		{
			Button s = firmZomList[i];
			UIFirmingZombieItem itemInfo = zomFirmLvUpBttnDic[s];

			int zomID = itemInfo.ID;

			// 유저 가용 레벨 이상의 아이템은 화면에 표시하지 않음
			if (zomID > up.MaxGradeZombieID)
			{
				itemInfo.gameObject.SetActive(false);
				continue;
			}
			else
			{
				itemInfo.gameObject.SetActive(true);
				// 좀비 최신 정보 갱신
				firmingZombieUIRefresh(itemInfo);

				int lv = up.ZombieLevelDic[zomID];

				if (!itemInfo.IsMaxLevel)
				{
					//Increase Zombie attack power when 1 by level is increased
					long upgradeCost = App.GameData.ZombieDic[zomID].LevelProperty[lv].LevelUpCost;

					if (up.Gold.Value >= upgradeCost)
					{
						s.enabled = true;
						s.image.color = enableColor;
					}
					else
					{
						s.image.color = Color.gray;
						s.enabled = false;
					}
				}

				// The trait area shows only above level 100; the cost is taken from
				// the tier lookup.
				if (lv > 100)
				{
					itemInfo.TraitObj.gameObject.SetActive(true);
					int traitLv = (int)(lv * 0.01);

					int cost = App.GameData.TraitGemCostDic[traitLv].GemCost;
					itemInfo.TraitChangeButton.image.color = Color.gray;
					itemInfo.TraitChangeButton.enabled = false;

					if (up.Gem.Value >= cost)
					{
						itemInfo.TraitChangeButton.image.color = enableColor;
						// 잠김 상태인 경우에는 특성 변경 터치 막아놓음
						if (!up.ZombieTraitLockDic[zomID])
						{
							itemInfo.TraitChangeButton.enabled = true;
						}
						else
						{
							itemInfo.TraitChangeButton.enabled = false;
						}
					}
				}
				else
				{
					itemInfo.TraitObj.gameObject.SetActive(false);
				}
			}
		}
	}
	/// <summary>
	/// A card counts as max when LevelProperty has exactly lv + 1 entries; the "MAX" label is a
	/// separate check that applies only at level 1000. The power gain is the next level's attack
	/// power minus the current one, rounded. Above 100, the level just before each multiple of 100
	/// (for example 199) uses text 100014. Up to 100, text 100011 or 100012 is chosen by whether
	/// the attack count rises. The trait section uses the enum key for its name and key plus 1 for
	/// its description, along with the factor and gem cost for the current tier.
	/// </summary>
	void firmingZombieUIRefresh(UIFirmingZombieItem itemInfo)
	{
		GameData gd = App.GameData;

		int zomID = itemInfo.ID;
		ZombieElements ze = App.ZomElements;

		int lv = up.ZombieLevelDic[zomID];

		itemInfo.Icon.sprite = ze.GetIcon(zomID);
		itemInfo.Icon.preserveAspect = true;

		itemInfo.Level.text = lv == 1000 ? "MAX" : lv.ToString();
		itemInfo.Name.text = App.Lang.Word(zomID);

		float currAttPower = gd.ZombieDic[zomID].LevelProperty[lv].AttackPower;
		int currAttCount = gd.ZombieDic[zomID].LevelProperty[lv].AttackCount;

		itemInfo.CurrentAttPower.text = App.Lang.Unit((long)currAttPower);
		itemInfo.CurrentAttCount.text = currAttCount.ToString();

		if (gd.ZombieDic[zomID].LevelProperty.Length == lv + 1)
		{
			itemInfo.IsMaxLevel = true;
			itemInfo.MaxLevelMask.SetActive(true);
			itemInfo.LevelUpBttn.gameObject.SetActive(false);
		}
		else
		{
			itemInfo.MaxLevelMask.SetActive(false);
			itemInfo.LevelUpBttn.gameObject.SetActive(true);

			long upgradeCost = gd.ZombieDic[zomID].LevelProperty[lv].LevelUpCost;
			itemInfo.LevelUpGold.text = App.Lang.Gold(upgradeCost, true);

			float levelUpAttPower = gd.ZombieDic[zomID].LevelProperty[lv + 1].AttackPower;
			int AttackPowerValue = Mathf.RoundToInt(levelUpAttPower - currAttPower);

			if (lv > 100)
			{
				// 캔디 광고 레벨 제외 100레벨마다 특성 출현
				if ((lv + 1) % 100 != 0)
				{
					itemInfo.LevelUpValue.text = string.Format(App.Lang.Word(100011), App.Lang.Unit(AttackPowerValue));
				}
				else
				{
					itemInfo.LevelUpValue.text = string.Format(App.Lang.Word(100014), App.Lang.Unit(AttackPowerValue));
				}
			}
			else
			{
				int levelUpAttCount = gd.ZombieDic[zomID].LevelProperty[lv + 1].AttackCount;

				// At exactly level 100 the next step unlocks the trait, so only the power gain
				// is shown.
				if (lv == 100)
				{
					// 특성 해금의 경우 임시로 강화 상승 비율만 보여줌
					itemInfo.LevelUpValue.text = string.Format(App.Lang.Word(100013), App.Lang.Unit(AttackPowerValue));
				}
				else if (levelUpAttCount == currAttCount)
				{
					itemInfo.LevelUpValue.text = string.Format(App.Lang.Word(100011), App.Lang.Unit(AttackPowerValue));
				}
				else if (levelUpAttCount > currAttCount)
				{
					int AttackCountValue = levelUpAttCount - currAttCount;
					itemInfo.LevelUpValue.text = string.Format(App.Lang.Word(100012), App.Lang.Unit(AttackPowerValue), AttackCountValue);
				}
			}
		}

		if (lv > 100)
		{
			eTraitType type = up.ZombieTraitDic[zomID];
			int langKey = (int)type;

			itemInfo.TraitName.text = App.Lang.Word(langKey);

			int traitLv = (int)(lv * 0.01);
			float value = App.GameData.TraitDic[type].LevelFactor[traitLv];

			itemInfo.TraitDiscript.text = string.Format(App.Lang.Word(langKey + 1), value);

			int levelUpKey = (int)(lv * 0.01);
			itemInfo.TraitLevelUpGem.text = gd.TraitGemCostDic[levelUpKey].GemCost.ToString();
		}
	}

	/// <summary>
	/// Stacks the cards down from the template's position. Each step is the card height times
	/// 1.125, plus the trait panel height when the previous card shows its trait. Example: with
	/// height 200 and trait height 80, the step is 225, or 305 when the card above is past level
	/// 100. localY keeps the y of the last unlocked card, so locked cards are still placed but do
	/// not extend the scroll area.
	/// </summary>
	void orderFirmingZombieUI()
	{
		var item = bind.FirmingZombieUI.Item.gameObject;

		var rectT = item.GetComponent<RectTransform>();
		var traitRectT = bind.FirmingZombieUI.Item.TraitObj.GetComponent<RectTransform>();
		var content = item.transform.parent.GetComponent<RectTransform>();

		// item 원본의 위치
		Vector3 pos = rectT.anchoredPosition3D;

		// 아이템 간의 간격
		float offsetY = rectT.rect.height * 1.125f;

		// for 에 넘겨줄 기본 변수들
		float localY = 0;
		float descriptY = 0;
		Vector3 oldPos = pos;

		var datas = new List<Button>(zomFirmLvUpBttnDic.Keys);

		for (int i = 0; i < datas.Count; i++)
		{
			Button s = datas[i];
			UIFirmingZombieItem itemInfo = zomFirmLvUpBttnDic[s];

			int zomID = itemInfo.ID;
			int lv = up.ZombieLevelDic[zomID];

			// descriptY holds the previous card's step and starts at 0, so the first card stays at
			// the template's position.
			oldPos.y = oldPos.y - descriptY;

			// 유저가 개방한 경우에만 반영
			if (zomID <= up.MaxGradeZombieID)
			{
				localY = oldPos.y;
			}

			if (lv > 100)
			{
				itemInfo.TraitObj.gameObject.SetActive(true);
				descriptY = offsetY + traitRectT.rect.height;
			}
			else
			{
				itemInfo.TraitObj.gameObject.SetActive(false);
				descriptY = offsetY;
			}
			
			var cardRectT = itemInfo.gameObject.GetComponent<RectTransform>();
			cardRectT.anchoredPosition3D = oldPos;
		}

		// The content's bottom edge goes half a step plus one trait height below the last unlocked
		// card: with localY -1000, step 225 and trait 80, it lands at -1192.5.
		content.offsetMin = new Vector2(content.offsetMin.x, localY - (offsetY * 0.5f + traitRectT.rect.height));
	}
	#endregion
}
