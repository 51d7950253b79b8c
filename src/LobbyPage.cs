/*
 * Runs the lobby page of the game. Once the lobby scene asset has loaded, it binds the scene's UI
 * and wires up buttons, the candy shop, the upgrade panels and the timed coroutines; most of their
 * subscriptions are registered on OnDisposed so they end with the page. Gold and candy change
 * through changeGold and changeGem, which rewrite the shown totals and say OnAddMoney, and the
 * upgrade panels listen to that to refresh their buttons. Reward ads go through requestRewardAD,
 * and dispatch sends zombies away for some minutes and pays when its window closes. Most methods
 * read bind and up, which are set only in initializeUIs, so they must run after the scene load
 * completes.
 */
using VelraBex.SOD;
using VelraBex.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public partial class LobbyPage : App.Page
{
    /// <summary>
    /// Root of the lobby zombies, made in createUserZombies and parented under the bound scene.
    /// </summary>
    private GameObject zombieParent;

    private float newbieProductSliderTic = 0f;
    private float autoProductSliderTic = 0f;
    private float autoCompositeSliderTic = 0f;

    public LobbyPage(App app)
       : base(app)
    {
        // initializeUIs runs only when the load observable completes, so bind and up stay null
        // until then.
        mainAsset.GetLoadObservable().DoOnCompleted(this.initializeUIs).Subscribe();

        // The current scene is set right away, before the asset has finished loading.
        App.CurrentScene = eScene.Lobby;

        // 멀티터치 방지
        Input.multiTouchEnabled = false;
    }

    /// <summary>
    /// A field initializer, so it runs before the constructor body and the asset exists when the
    /// constructor subscribes to its load.
    /// </summary>
    SceneAsset<Scene_Lobby> mainAsset = new SceneAsset<Scene_Lobby>("Scene_Lobby");

    long startGold = 0;

    bool inGoldChange = false;

    bool isAccountLevelUp = false;

    /// <summary>
    /// The bound lobby scene, set in initializeUIs; nearly every method reaches the UI through it.
    /// </summary>
    Scene_Lobby bind = null;
    /// <summary>
    /// The user's saved state taken from App, set together with bind.
    /// </summary>
    UserProperty up = null;

    bool isDispatchWindowOpen = false;

    Transform LobbyPoolParent;

    /// <summary>
    /// Said by changeGold and changeGem after a change succeeds; OnAddMoney exposes its listening
    /// side.
    /// </summary>
    Broadcaster.MIC onAddMoney = new Broadcaster.MIC();

    /// <summary>
    /// Maps each invention row's sell button to its row; filled once by initializeInventionUI.
    /// </summary>
    Dictionary<Button, UIInventionItem> inventionSellBttnDic = new Dictionary<Button, UIInventionItem>();

    /// <summary>
    /// Maps each stage button to its stage number, starting at 1. Dictionary.Add throws on a
    /// repeated button, so initializeSelectBattleStage can run only once.
    /// </summary>
    Dictionary<Button, int> stageBttnDic = new Dictionary<Button, int>();
    /// <summary>
    /// Lock icons are paired with the buttons by the same index, so StageLockIcons must be at least
    /// as long as StageButtons.
    /// </summary>
    Dictionary<Button, GameObject> stageBttnLockIconDic = new Dictionary<Button, GameObject>();
    Dictionary<Button, UIFirmingZombieItem> zomFirmLvUpBttnDic = new Dictionary<Button, UIFirmingZombieItem>();

    List<IDisposable> popupBttnCancelers = new List<IDisposable>();
    /// <summary>
    /// Holds the completion window's button subscription that finishDispatch makes.
    /// </summary>
    List<IDisposable> scrollviewBttnCancelers = new List<IDisposable>();

	/// <summary>
	/// Set once the product rows are built, so initializeCandyShopGoods builds them only once and
	/// refreshButton only toggles rows that exist.
	/// </summary>
	private bool candyShopInitialized = false;
	/// <summary>
	/// Candy given for each watched candy ad, and also the number written into that row's name.
	/// </summary>
	private const int candyADReward = 100;

	/// <summary>
	/// Said with the length of each ad attempt, including attempts that end at once because there
	/// is no network or the game runs in the editor.
	/// </summary>
	private Broadcaster<TimeSpan>.MIC onFinishADMIC = new Broadcaster<TimeSpan>.MIC();

	public Broadcaster<TimeSpan> OnFinishAD { get { return onFinishADMIC.Broadcaster; } }

	/// <summary>
	/// Shows a reward ad and calls onSuccess when it ends with code 0 or 4. The blocker and the
	/// back-key wait count are raised here and lowered only inside onAdFinish, so every path has to
	/// end in exactly one call of onAdFinish, or input stays blocked.
	/// </summary>
	private void requestRewardAD(eRewardAD _type, Action onSuccess)
	{
		App.Blocker.SetActive(true);
		App.RequestWaitBackkey++;
		// Taken before the ad so that the duration said to listeners covers the whole attempt.
		DateTime adStartTime = App.CurrentTime;

		Action<int> onAdFinish = (int eCode) =>
		{
			DateTime adFinishTime = App.CurrentTime;

			// The end is stored as the last ad time whether or not the ad succeeded.
			App.LastSeenInterstitialADTime = adFinishTime;

			TimeSpan adDuration = adFinishTime - adStartTime;

			// Listeners hear the duration before the result is handled.
			onFinishADMIC.Say(adDuration);

			if (eCode == 0)
			{
				onSuccess.Invoke();
			}
			else
			{
				// Code 1 and every code other than 0 and 4 show different error texts with the
				// error sound; code 4 is rewarded like 0.
				switch (eCode)
				{
					case 1:
						App.ShowSplash(App.Lang.Word(401000));
						App.Sound.Fx.Play(eSFXType.UI, "UI_Error");
						break;

					case 4:
						onSuccess.Invoke();
						break;

					default:
						App.ShowSplash(App.Lang.Word(401001));
						App.Sound.Fx.Play(eSFXType.UI, "UI_Error");
						break;
				}
			}

			// The background music is resumed on every outcome, before input is unblocked.
			App.Instance.Sound.Bgm.Resume(0.1f);
			App.Blocker.SetActive(false);
			App.RequestWaitBackkey--;
		};

		// Without network the attempt ends at once with code 2, which falls to the default branch
		// and shows the 401001 text.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			onAdFinish.Invoke(2);

			return;
		}

		// In the editor no ad is shown, and the reward is given at once.
		if (Application.isEditor)
		{
			onAdFinish.Invoke(0);

			return;
		}

		// A test device inside the developer zone also skips the ad and is rewarded, with a splash
		// saying so.
		if (App.ADs.IsTestDevice() && PhoneInfo.IsInDeveloperZone())
		{
			onAdFinish.Invoke(0);

			App.ShowSplash("개발자 특권 발동! 광고 스킵!");

			return;
		}

		// Otherwise onAdFinish is handed to the ad system as the callback for the end of the ad.
		App.ADs.ShowRewardAD(onAdFinish);
	}

	/// <summary>
	/// Builds one row per candy shop product from the template, once. Without network it returns
	/// with the template hidden. If the purchase manager is not connected and a button started the
	/// call, it starts a connection and calls itself again once the status leaves Unknown. Any
	/// other call made while unconnected just returns.
	/// </summary>
	private void initializeCandyShopGoods(bool byButton)
	{
		// The template is read before the initialized check, but it is only changed on the paths
		// past that check.
		GameObject goodsItemBase = bind.CandyShopUI.BuyBaseItem.gameObject;

		if (candyShopInitialized)
			return;

		// Hidden until the manager is connected, so no empty template row shows.
		goodsItemBase.SetActive(false);

		if (PhoneInfo.IsEnableNetwork == false)
		{
			return;
		}

		if (!App.InAppMgr.IsConnected)
		{
			// 인게임 결제 매니저가 서버에 연결된 상태가 아닌 경우.

			// 최초 호출이고 버튼을 눌러서 이 코드로 넘어온 경우 : 연결 시도
			if (byButton)
			{
				App.InAppMgr.Initialize();

				App.Blocker.SetActive(true);

				// A throwaway object under the scene supplies an Update stream that polls the
				// connection status every frame. First() ends the poll at the first status that is
				// not Unknown, and the object is destroyed there.
				GameObject initObj = new GameObject("ForCandyshopInit");
				initObj.transform.SetParent(bind.transform);

				initObj.UpdateAsObservable()
					.Where(x => App.InAppMgr.ConnectStatus != InAppPurchaseManager.ConnectState.Unknown)
					.First()
					.Subscribe(_ =>
					{
						App.Blocker.SetActive(false);

						if (App.InAppMgr.IsConnected)
						{
							initializeCandyShopGoods(true);
						}
						else
						{
							// When the connection failed, the retry is passed as the callback of
							// App.CheckNetwork.
							App.CheckNetwork(() =>
							{
								initializeCandyShopGoods(true);
							});
						}

						UnityEngine.Object.Destroy(initObj);
					});
			}
			else // 이벤트에 의해서 넘어온 경우, 이미 연결 시도가 한번 이상 수행된 경우이므로 연결할 수 없음 처리.
			{
				return;
			}
		}
		else // 인게임결제 매니저가 서버에 연결되어 있는 경우
		{
			goodsItemBase.SetActive(true);

			var goodsDic = App.GameData.CandyShopDic;

			var container = goodsItemBase.transform.parent;
			var iconList = App.UIElements;

			// Products are sorted by base GoodsCount, smallest first, so the smallest pack takes
			// the template row. For example, counts 500, 100 and 1000 give rows 100, 500 and 1000.
			List<string> keyList = new List<string>(goodsDic.Keys);
			keyList.Sort((g1, g2) =>
			{
				return goodsDic[g1].GoodsCount.CompareTo(goodsDic[g2].GoodsCount);
			});

			for (int i = 0; i < keyList.Count; i++)
			{
				var key = keyList[i];
				var goodsInfo = goodsDic[key];

				GameObject item = null;

				// The template itself becomes row 0, and only the later rows are cloned.
				if (i > 0)
				{
					item = UnityEngine.Object.Instantiate(goodsItemBase);
					item.name = $"Goods Item {i}";
					item.transform.SetParent(container);
					// Scale is reset after parenting, so clones show at the template's size.
					item.transform.localScale = Vector3.one;
				}
				else
				{
					item = goodsItemBase;
					item.name = $"Goods Item {i}";
				}

				var itemInfo = item.GetComponent<UICandyShopItem>();

				var candyCount = goodsInfo.GoodsCount;
				var bonusCandyCount = goodsInfo.GoodsBonusCount;
				// The description shows base, bonus and total; for example, 100 candy plus 20
				// bonus shows a total of 120.
				var sumCount = candyCount + bonusCandyCount;

				Action applyWord = () =>
				{
					itemInfo.GoodsName.text = string.Format(App.Lang.Word(490010), goodsInfo.GoodsCount);
					itemInfo.GoodsDiscript.text = string.Format(App.Lang.Word(490011), goodsInfo.GoodsBonusCount, sumCount);
				};

				// Both texts are rebuilt on every language change, and the subscription ends with
				// the page.
				var sub = App.OnChangeLang.Subscribe((lang) =>
				{
					applyWord();
				});

				applyWord();

				OnDisposed.SubscribeOnce(sub);

				itemInfo.Icon.sprite = iconList.GetIconCandyShop(key);
				itemInfo.Icon.SetNativeSize();

				// Keyed by product id. Dictionary.Add throws on a key already present, which the
				// candyShopInitialized guard prevents by building the rows only once.
				buyCandyItems.Add(key, itemInfo);

				itemInfo.Price.text = getPriceString(key);
			}

			// Buy handlers and the ad rows are wired only here, after the rows exist and only on
			// the connected path.
			setCandyShopGoods();
			setADBuffs();

			candyShopInitialized = true;
		}
	}

	/// <summary>
	/// Gives the localized price from the purchase manager's product list. It gives "Error" when
	/// connected but the id is missing from that list, and empty text when offline or not
	/// connected.
	/// </summary>
	private string getPriceString(string id)
	{
		if(PhoneInfo.IsEnableNetwork && App.InAppMgr.IsConnected)
		{
			string priceText = string.Empty;

			if (App.InAppMgr.InAppProductList.ContainsKey(id))
			{
				priceText = App.InAppMgr.InAppProductList[id].LocalizedPrice;
			}
			else
			{
				priceText = "Error";
			}

			return priceText;
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Product id to its row; filled by initializeCandyShopGoods and read by the buy, refresh and
	/// state methods.
	/// </summary>
	Dictionary<String, UICandyShopItem> buyCandyItems = new Dictionary<String, UICandyShopItem>();

	/// <summary>
	/// Colour given back to buttons when they are enabled again; gray marks disabled ones.
	/// </summary>
	readonly Color enableColor = new Color(201f / 255, 60f / 255, 60f / 255);

	/// <summary>
	/// Wires each product row's buy button. First().Repeat() takes one click and then subscribes
	/// again, and the button stays disabled until the purchase reports back, so each row runs one
	/// purchase at a time.
	/// </summary>
	private void setCandyShopGoods()
	{
        #region 캔디상점

        foreach (var item in buyCandyItems)
		{
			var sub = item.Value.BuyButton.OnClickAsObservable().First().Repeat().Subscribe(_ =>
			{
				item.Value.BuyButton.enabled = false;
				item.Value.BuyButton.image.color = Color.gray;

				App.Blocker.SetActive(true);

				// Candy is credited through buyCandyProcess only when the purchase succeeded. A
				// purchase that finished without success only enables the row again.
				Action<bool> onFinish = (bool isBuySuccess) =>
				{
					if (isBuySuccess)
					{
						buyCandyProcess(item.Key);
						App.AdbricksMgr.SendPlayInfo(eAdbricksType.FirstPurchaseComplete);
					}

					item.Value.BuyButton.enabled = true;
					item.Value.BuyButton.image.color = enableColor;

					App.Blocker.SetActive(false);
				};

				Action onFail = () =>
				{
					item.Value.BuyButton.enabled = true;
					item.Value.BuyButton.image.color = enableColor;

					App.Blocker.SetActive(false);
				};

				App.InAppMgr.BuyInAppProduct(item.Key, onFinish, onFail);

                // These try events are sent as soon as the request is made, before any result.
                App.AdbricksMgr.SendPlayInfo(eAdbricksType.FirstPurchaseTry);
                App.AdbricksMgr.SendPlayInfo(eAdbricksType.BuyItemInShop);
            });

			// Each row's click subscription ends with the page.
			OnDisposed.SubscribeOnce(sub.Dispose);
        }

        #endregion 캔디상점
    }

	private void setCandyShopButtonState()
	{
		foreach (var obj in buyCandyItems)
		{
			obj.Value.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Credits a product by key the same way a completed purchase does, popup included; keys
	/// missing from CandyShopDic are ignored.
	/// </summary>
	public void RecoveryPurchase(string key)
	{
		buyCandyProcess(key);
	}

	private void buyCandyProcess(string key)
	{
		var CandyShopDic = App.GameData.CandyShopDic;

		if (CandyShopDic.ContainsKey(key))
		{
            // Base plus bonus; for example, 100 + 20 credits 120 candy.
            var candyCount = CandyShopDic[key].GoodsCount + CandyShopDic[key].GoodsBonusCount;

            changeGem(candyCount, true);
            showBuyCandyResultPopup(candyCount);
        }
    }

	/// <summary>
	/// Shows the total candy received with the ad text hidden. The close action is pushed on the
	/// back-key stack so the back key can close the popup; the Okay button pops it first, so no
	/// stale entry is left behind.
	/// </summary>
	private void showBuyCandyResultPopup(int candyCount)
    {
        UIBuyCandyCompletePopup popup = bind.CandyReceivePopup;

        // The "#,###" format writes 1200 as "1,200", but writes 0 as empty text.
        popup.Gem.text = string.Format("{0:#,###}", candyCount);
        popup.RemoveADText.enabled = false;

        App.FadeInWindow(popup.gameObject, 16f, true).Subscribe(_ =>
        {
            // The close action captures this list, so subscriptions added to it later are still
            // disposed when it runs.
            List<IDisposable> disposer = new List<IDisposable>();

            Action closeAction1 = () =>
            {
                popup.gameObject.SetActive(false);

                for (int i = 0; i < disposer.Count; i++)
                {
                    disposer[i].Dispose();
                }
            };

            App.BackKeyExecute.Push(closeAction1);

            var bttn = popup.Okay.OnClickAsObservable().First().Subscribe(back =>
            {
                App.BackKeyExecute.Pop();
                closeAction1.Invoke();
            });

            disposer.Add(bttn);
        });
    }

	/// <summary>
	/// Wires the four reward-ad rows: items 0 to 2 give the gold, attack and speed buffs, and item
	/// 3 gives candyADReward candy. A click greys the row and asks for an ad. On reward, the row's
	/// cool time is set and checkButton rechecks it. When the ad fails, the row stays grey until
	/// refreshButton, which refreshCoolTimeText calls every second, enables it again.
	/// </summary>
	private void setADBuffs()
	{
		var buffGoldSub = bind.CandyShopUI.Item[0].BuyButton.OnClickAsObservable().First().Repeat().Subscribe(can =>
		{
			bind.CandyShopUI.Item[0].BuyButton.enabled = false;
			bind.CandyShopUI.Item[0].BuyButton.image.color = Color.gray;

			Action onRewarded = () =>
			{
				CommonResources.IsUnderBuffGold = true;
				bind.BuffIconGold.gameObject.SetActive(true);

				App.ShowSplash(App.Lang.Word(400011));
				App.Sound.Fx.Play(eSFXType.UI, "UI_GetBuff");

				// The cool time ends at now plus this buff's table entry, so checkButton finds it
				// in the future and keeps the row grey.
				up.CoolTimeDic[eCoolTime.ADGoldBuff] = App.CurrentTime + App.GameData.CoolTimeADBuff[eCoolTime.ADGoldBuff];
				checkButton(eCoolTime.ADGoldBuff, 0);

				App.AdbricksMgr.SendPlayInfo(eAdbricksType.ADGoldBuff);
			};

			requestRewardAD(eRewardAD.BuffGold, onRewarded);
		});

		OnDisposed.SubscribeOnce(buffGoldSub.Dispose);

		// Same flow as the gold row, for the attack buff on item 1.
		var buffAttackSub = bind.CandyShopUI.Item[1].BuyButton.OnClickAsObservable().First().Repeat().Subscribe(can =>
		{
			bind.CandyShopUI.Item[1].BuyButton.enabled = false;
			bind.CandyShopUI.Item[1].BuyButton.image.color = Color.gray;

			Action onRewarded = () =>
			{
				CommonResources.IsUnderBuffAttack = true;
				bind.BuffIconAttack.gameObject.SetActive(true);

				App.ShowSplash(App.Lang.Word(400021));
				App.Sound.Fx.Play(eSFXType.UI, "UI_GetBuff");

				up.CoolTimeDic[eCoolTime.ADAttBuff] = App.CurrentTime + App.GameData.CoolTimeADBuff[eCoolTime.ADAttBuff];
				checkButton(eCoolTime.ADAttBuff, 1);

				App.AdbricksMgr.SendPlayInfo(eAdbricksType.ADATKBuff);
			};

			requestRewardAD(eRewardAD.BuffAtt, onRewarded);
		});

		OnDisposed.SubscribeOnce(buffAttackSub.Dispose);

		// Same flow again, for the speed buff on item 2.
		var buffSpeedSub = bind.CandyShopUI.Item[2].BuyButton.OnClickAsObservable().First().Repeat().Subscribe(can =>
		{
			bind.CandyShopUI.Item[2].BuyButton.enabled = false;
			bind.CandyShopUI.Item[2].BuyButton.image.color = Color.gray;

			Action onRewarded = () =>
			{
				CommonResources.IsUnderBuffSpeed = true;
				bind.BuffIconSpeed.gameObject.SetActive(true);

				App.ShowSplash(App.Lang.Word(400031));
				App.Sound.Fx.Play(eSFXType.UI, "UI_GetBuff");

				up.CoolTimeDic[eCoolTime.ADSpeedBuff] = App.CurrentTime + App.GameData.CoolTimeADBuff[eCoolTime.ADSpeedBuff];
				checkButton(eCoolTime.ADSpeedBuff, 2);

				App.AdbricksMgr.SendPlayInfo(eAdbricksType.ADSpeedBuff);
			};

			requestRewardAD(eRewardAD.BuffSpeed, onRewarded);
		});

		OnDisposed.SubscribeOnce(buffSpeedSub.Dispose);

		// One fixed substring of the localized text is replaced with another before the reward
		// count is formatted in; refreshButton repeats this on every refresh.
		string str = App.Lang.Word(1000001).Replace("FABCBCFF", "C73F75FF");
		bind.CandyShopUI.Item[3].GoodsName.text = string.Format(str, candyADReward);

		var gemSub = bind.CandyShopUI.Item[3].BuyButton.OnClickAsObservable().First().Repeat().Subscribe(can =>
		{
			bind.CandyShopUI.Item[3].BuyButton.enabled = false;
			bind.CandyShopUI.Item[3].BuyButton.image.color = Color.gray;

			Action onRewarded = () =>
			{
				// The ad candy is credited through changeGem, so the label and the OnAddMoney
				// listeners update.
				changeGem(candyADReward, true, true);

				up.CoolTimeDic[eCoolTime.ADCandy] = App.CurrentTime + App.GameData.CoolTimeADBuff[eCoolTime.ADCandy];
				checkButton(eCoolTime.ADCandy, 3);

				App.AdbricksMgr.SendPlayInfo(eAdbricksType.ADCandyBuff);
			};

			requestRewardAD(eRewardAD.GetCandy, onRewarded);
		});

		OnDisposed.SubscribeOnce(gemSub.Dispose);

		refreshButton();
	}

	/// <summary>
	/// Rechecks the four ad rows and rewrites the candy ad row's name in the current language. Once
	/// the shop is built, it shows or hides the product rows by network state; before that, the
	/// product rows are left alone.
	/// </summary>
	private void refreshButton()
	{
		// 만약 버프의 쿨타임이 지나갔으면 버프버튼 활성화
		// 버프의 쿨타임이 지나가지 않았으면 버프버튼 비활성화
		checkButton(eCoolTime.ADGoldBuff, 0);
		checkButton(eCoolTime.ADAttBuff, 1);
		checkButton(eCoolTime.ADSpeedBuff, 2);
		checkButton(eCoolTime.ADCandy, 3);

		string str = App.Lang.Word(1000001).Replace("FABCBCFF", "C73F75FF");
		bind.CandyShopUI.Item[3].GoodsName.text = string.Format(str, candyADReward);

		// refresh Candy Button - 인터넷 연결 상황에 따라서 변경
		if (candyShopInitialized && PhoneInfo.IsEnableNetwork == true)
		{
			foreach (var info in buyCandyItems)
			{
				info.Value.gameObject.SetActive(true);
			}
		}
		else if (candyShopInitialized && PhoneInfo.IsEnableNetwork == false)
		{
			foreach (var info in buyCandyItems)
			{
				info.Value.gameObject.SetActive(false);
			}
		}
	}

	private void candyShopInfoRefresh()
	{
		// Every row is shown first, and refreshButton then hides the product rows again when there
		// is no network.
		setCandyShopButtonState();
		refreshButton();

		App.AdbricksMgr.SendPlayInfo(eAdbricksType.OpenShop);
	}

	/// <summary>
	/// Disables row i when App reports a clock error or there is no network, otherwise while its
	/// cool time is still ahead, and enables it otherwise. The clock check comes first, so a cool
	/// time is never compared against a time flagged as wrong.
	/// </summary>
	private void checkButton(eCoolTime coolTime, int i)
	{
		if (App.TimeErrorCode != eErrorTime.IsOK || PhoneInfo.IsEnableNetwork == false)
		{
			bind.CandyShopUI.Item[i].BuyButton.enabled = false;
			bind.CandyShopUI.Item[i].BuyButton.image.color = Color.gray;
		}
		else if (up.CoolTimeDic[coolTime] > App.CurrentTime)
		{
			bind.CandyShopUI.Item[i].BuyButton.enabled = false;
			bind.CandyShopUI.Item[i].BuyButton.image.color = Color.gray;
		}
		else
		{
			bind.CandyShopUI.Item[i].BuyButton.enabled = true;
			bind.CandyShopUI.Item[i].BuyButton.image.color = enableColor;
		}
	}

    /// <summary>
    /// Handle of the countdown coroutine; disposing it stops the countdown.
    /// </summary>
    IDisposable dispatchCancel = null;

    /// <summary>
    /// The zombies sent on the current dispatch; cleared when a dispatch starts, finishes or is
    /// cancelled.
    /// </summary>
    List<Zombie> dispatchZombies = new List<Zombie>();

    /// <summary>
    /// Sends the given zombies away for the given number of minutes and starts the countdown. It
    /// refuses while the last finish time is still in the future or a dispatch is already running.
    /// The gold reward is fixed here rather than at the end.
    /// </summary>
    private void startDispatch(int minutes, List<Zombie> zomList)
    {
        if (up.Dispatch.LastFinishTime > App.CurrentTime)
        {
            return;
        }

        if (up.Dispatch.IsDispatched)
        {
            return;
        }

        // 파견을 할 때 초기화해준다.
        up.Dispatch.IsDispatched = true;
        up.Dispatch.Duration = minutes;
        up.Dispatch.ScheduledFinishTime = App.CurrentTime + TimeSpan.FromMinutes(minutes);

        dispatchZombies.Clear();

        long sumReward = 0;

        for (int i = 0; i < zomList.Count; i++)
        {
            zomList[i].LobbyData.IsDispatched = true;
            // Dispatched zombies are hidden and left at rest, with no velocity and no rotation.
            zomList[i].gameObject.SetActive(false);
            zomList[i].Rb.velocity = Vector2.zero;
            zomList[i].transform.rotation = Quaternion.Euler(0, 0, 0);

            dispatchZombies.Add(zomList[i]);

            int zID = zomList[i].ZombieID;
            int perMinuteReward = App.GameData.ZombieDic[zID].Dispatch1mReward;
            // The level factor is level × 0.1, cut to an int and at least 1. Level 25 gives 2, and
            // level 5 gives 1. A zombie paying 10 a minute at level 25, sent for 30 minutes, adds
            // 10 × 2 × 30 = 600 gold.
            int levelFactor = (int)Mathf.Max(1, up.ZombieLevelDic[zID] * 0.1f);
            sumReward += perMinuteReward * levelFactor;
        }

        up.Dispatch.GoldReward = sumReward * minutes;

        App.ShowSplash(App.Lang.Word(9000023));

        // The countdown calls finishDispatch when the time runs out, and it ends with the page.
        dispatchCancel = Observable.FromCoroutine(dispatchTimeCount).Subscribe();
        OnDisposed.SubscribeOnce(dispatchCancel.Dispose);
    }

    /// <summary>
    /// Ends a running dispatch: it clears the flag, brings back the hidden zombies, works out the
    /// bonus and the random candy, and opens the completion window. Gold and candy are paid only
    /// when that window is closed, by the back key or the background button.
    /// </summary>
    private void finishDispatch()
    {
        if (!up.Dispatch.IsDispatched)
            return;

        // Back-end 데이터를 초기화한다.
        up.Dispatch.IsDispatched = false;
        // Stamping the finish time here makes startDispatch refuse while this time is still ahead
        // of the clock.
        up.Dispatch.LastFinishTime = App.CurrentTime;

        // 파견완료SFX
        App.Sound.Fx.Play(eSFXType.UI, "UI_DispatchComplete");

        // 파견남은시간 UI 끄기
        bind.DispatchRemainTime.gameObject.SetActive(false);

        // 파견 취소버튼이 눌려져 있다면 취소 UI 먼저 끄기
        if (bind.DispatchCancelUI.gameObject.activeSelf)
        {
            bind.DispatchCancelUI.gameObject.SetActive(false);

            firmingUIClear();
        }

        // 좀비 드래그 기능을 막는다
        SetZombieDisableTouch();

        // 파견시간 저장
        int dispatchDuration = up.Dispatch.Duration;

        // 좀비 활성화
        var zombies = App.GetCurrentZombies();
        // The reward fixed by startDispatch is read before the window is built.
        long dispatchReward = up.Dispatch.GoldReward;

        for (int i = 0; i < zombies.Count; i++)
        {
            if (zombies[i].LobbyData.IsDispatched)
            {
                zombies[i].gameObject.SetActive(true);
                zombies[i].LobbyData.IsDispatched = false;
            }
        }

        // 골드 보상 완료 UI
        float bonusMultple = App.GameData.LobbyStatusDic[eLobbyStatus.AddDispatchReward];
        // The bonus is the reward times the table multiplier, rounded; for example, 600 gold with
        // 0.1 gives a bonus of 60.
        long addGold = Mathf.RoundToInt(dispatchReward * bonusMultple);

        UIDispatchComplete windowUI = bind.DispatchCompleteUI;

        // The bonus row shows only when the rounded bonus is positive.
        if (addGold > 0)
        {
            windowUI.BonusObj.SetActive(true);
            windowUI.BonusGold.text = App.Lang.Gold(addGold);
        }
        else
        {
            windowUI.BonusObj.SetActive(false);
        }

        Text goldText = windowUI.Gold;
        goldText.text = App.Lang.Gold(dispatchReward);

        // 파견으로 골드 획득 UI 애니메이션
        goldText.transform.parent.gameObject.SetActive(false);
        goldText.transform.parent.gameObject.SetActive(true);

        // 랜덤 보상
        int randomRewardGem = 0;

        // The chance grows by 0.0005 per dispatched minute; for example, 60 minutes adds 0.03.
        // Random.value can return 1, so a chance of 1 or more always pays candy.
        float gemRewardChance = App.GameData.DispatchGetCandyDefaultChance + (dispatchDuration * 0.0005f);
        if (UnityEngine.Random.value <= gemRewardChance)
        {
            // Unity's integer Random.Range excludes the upper bound, so 60 minutes gives a maximum
            // of 27 and a candy count of 1 to 26.
            int gemRandomMaxValue = Mathf.RoundToInt(dispatchDuration * 0.45f);

            // 어둠의 캔디가 얻어지면, (파견시간(분) * 0.45)랜덤으로 캔디를 지급한다.
            randomRewardGem = UnityEngine.Random.Range(1, gemRandomMaxValue);

            // 텍스트 재설정
            windowUI.GemTextObj.SetActive(false);
            windowUI.GemTextObj.SetActive(true);
            windowUI.Gem.text = $"{randomRewardGem:#,##0}";
        }
        else // 아니면 캔디 코인은 획득하지 않는다.
        {
            windowUI.GemTextObj.SetActive(false);

            randomRewardGem = 0;
        }

        // 파견완료 UI 호출
        App.FadeInWindow(windowUI.gameObject, 16f, true).Subscribe(finish =>
        {
            // Everything paid or restored for the dispatch happens here, when the window closes,
            // not when the countdown ends.
            Action closeWindow = () =>
            {
                // 파견마친 좀비 드래그 기능을 활성화
                SetZombieEnableTouch();

                firmingUIClear();

                dispatchZombies.Clear();

                zombieStandInLine();

                // 골드 지급
                changeGold(dispatchReward + addGold, true, true);

                // 랜덤보상이 존재하는 경우 - 캔디 코인 지급
                if (randomRewardGem > 0)
                {
                    changeGem(randomRewardGem, true, true);
                }

                if (dispatchCancel != null)
                {
                    dispatchCancel.Dispose();
                }

                App.FadeOutWindow(windowUI.gameObject, 24f, true).Subscribe();
            };

            // Pushed so the back key closes the window; the background button pops it first, so
            // only one of the two can run it.
            App.BackKeyExecute.Push(closeWindow);

            var sub = windowUI.BackgroundBttn.OnClickAsObservable().First().Subscribe(back =>
            {
                App.BackKeyExecute.Pop();
                closeWindow();
            });

            // Kept with the other scroll view button subscriptions instead of on OnDisposed.
            scrollviewBttnCancelers.Add(sub);
        });
    }

    /// <summary>
    /// Ends a dispatch early without any reward. Both finish times become now, so startDispatch
    /// accepts a new dispatch at once. The hidden zombies return to the lobby, and the countdown is
    /// disposed so finishDispatch never runs for this dispatch.
    /// </summary>
    private void cancelDispatch()
    {
        if (!up.Dispatch.IsDispatched)
            return;

        up.Dispatch.IsDispatched = false;
        up.Dispatch.LastFinishTime = App.CurrentTime;
        up.Dispatch.ScheduledFinishTime = App.CurrentTime;

        var zombies = App.GetCurrentZombies();

        for (int i = 0; i < zombies.Count; i++)
        {
            if (zombies[i].LobbyData.IsDispatched)
            {
                zombies[i].gameObject.SetActive(true);
                zombies[i].LobbyData.IsDispatched = false;
            }
        }

        dispatchZombies.Clear();

        zombieStandInLine();

        bind.DispatchRemainTime.gameObject.SetActive(false);

        App.ShowSplash(App.Lang.Word(9000026));

        if (dispatchCancel != null)
            dispatchCancel.Dispose();
    }

    /// <summary>
    /// Once a second, shows the time left until the scheduled finish, read against App.CurrentTime,
    /// so a change of the clock shows on the next tick. It calls finishDispatch once the time left
    /// is zero or less. When the finish is already past at the start, the loop is skipped and the
    /// dispatch finishes at once.
    /// </summary>
    private IEnumerator dispatchTimeCount()
    {
        bind.DispatchRemainTime.gameObject.SetActive(true);

        TimeSpan remainTime = up.Dispatch.ScheduledFinishTime - App.CurrentTime;
        int remainTimeSec = (int)remainTime.TotalSeconds;
        // The label is set before the first wait, so it never shows old text for a second.
        bind.DispatchRemainTime.text = App.Lang.TimeSecToHHMMSS(remainTimeSec);

        while (remainTime > TimeSpan.Zero)
        {
            yield return new WaitForSeconds(1);

            remainTime = up.Dispatch.ScheduledFinishTime - App.CurrentTime;
            remainTimeSec = (int)remainTime.TotalSeconds;
            bind.DispatchRemainTime.text = App.Lang.TimeSecToHHMMSS(remainTimeSec);
        }

        finishDispatch();
    }

    private void dispatchUIRefresh()
    {
        App.Blocker.SetActive(true);
        // The refresh is synchronous, so the blocker is up only during this call.
        bind.DispatchUI.RefreshInfo();
        App.Blocker.SetActive(false);
    }

    /// <summary>
    /// Said after every change of gold or candy, so the windows can refresh their buttons.
    /// </summary>
    public Broadcaster OnAddMoney { get { return onAddMoney.Broadcaster; } }

    IDisposable onChangeShopListCanceller = null;

    /// <summary>
    /// Runs once the lobby scene has loaded: binds it, then loads the lobby for as long as the
    /// page lives.
    /// </summary>
    private void initializeUIs()
    {
        // Set first, because every method called below reads the scene through bind.
        bind = mainAsset.Bind;
        up = App.UserProperty;

        // Gives the achievement and reward windows this page's money methods, so their payments
        // update the labels and OnAddMoney too.
        bind.AchieveUI.ChangeGem = changeGem;
        bind.RewardsUI.ChangeGold = changeGold;
        bind.RewardsUI.ChangeGem = changeGem;

        bindMainGUI();

        // The lobby loading coroutine starts after the main UI is bound, and it ends with the
        // page.
        IDisposable loading = Observable.FromCoroutine(lobbyLoading).Subscribe();
        OnDisposed.SubscribeOnce(loading.Dispose);
    }

    /// <summary>
    /// Back from a pause: the machine has made newbies for the time away since the last save, as
    /// at start, when the clock is not behind that save.
    /// </summary>
    public override void OnApplicationWakeUp()
    {
        if (App.IsSafeTime())
            up.AddNewbieStack(App.CurrentTime - up.LastSavedTime);

        // The stack label opens with a parenthesis; MaxStackText writes "/max)" to close it.
        bind.CurrentStackText.text = string.Format("({0}", up.NewbieStackCount);
    }

    private void disposeIfSet(IDisposable cancel)
    {
        if (cancel != null)
            cancel.Dispose();
    }

    /// <summary>
    /// Changes gold through App and shows the new amount; false when there is not enough.
    /// </summary>
    private bool changeGold(long gold, bool playSound = true, bool splash = true)
    {
        // When App.ChangeGold refuses the change, the label and the listeners are left untouched.
        // A negative amount spends gold.
        if (!App.ChangeGold(gold, playSound, splash))
            return false;

        bind.GoldText.text = App.Lang.Gold(up.Gold.Value, false);
        onAddMoney.Say();
        return true;
    }

    /// <summary>
    /// Changes candy through App and shows the new amount; false when there is not enough.
    /// </summary>
    private bool changeGem(long gem, bool playSound = true, bool splash = true)
    {
        // Same as changeGold, for candy, shown with thousands separators.
        if (!App.ChangeGem(gem, playSound, splash))
            return false;

        bind.GemText.text = string.Format("{0:#,##0}", up.Gem.Value);
        onAddMoney.Say();
        return true;
    }

    /// <summary>
    /// Closes the research windows.
    /// </summary>
    private void firmingUIClear()
    {
        bind.FirmingUIGroup.SetActive(false);
    }

    private void SetZombieDisableTouch()
    {
        App.SetZombieDisableTouch();
    }

    private void SetZombieEnableTouch()
    {
        App.SetZombieEnableTouch();
    }

    /// <summary>
    /// Puts the zombies back in ID order, which the dispatch window leaves reversed.
    /// </summary>
    private void zombieStandInLine()
    {
        App.SortUserZombies();
    }

    /// <summary>
    /// Pairs each stage button with its stage number, stage 1 first, and with its lock icon.
    /// </summary>
    private void initializeSelectBattleStage()
    {
        for (int i = 0; i < bind.StageButtons.Length; i++)
        {
            // Stage numbers start at 1, so the first button maps to stage 1.
            stageBttnDic.Add(bind.StageButtons[i], i + 1);
            stageBttnLockIconDic.Add(bind.StageButtons[i], bind.StageLockIcons[i]);
        }
    }

    #region Firming battle
    /// <summary>
    /// Refreshes each battle upgrade row once and wires its level-up button to levelUpBattleFactor.
    /// The rows refresh again on every money change while the panel is open.
    /// </summary>
    private void initializeResearchBattleUI()
    {
        var items = bind.FirmingBattleUI.Item;

        for (int i = 0; i < items.Length; i++)
        {
            UIFirmingBattleItem item = items[i];

            battleUIRefresh(item);

            var subs = item.LevelUpBttn.OnClickAsObservable().Subscribe(_ =>
            {
                levelUpBattleFactor(item.Itemtype);
            });

            OnDisposed.SubscribeOnce(subs.Dispose);
        }

        // Gold and candy changes refresh the rows while the panel is visible.
        var s = OnAddMoney.Subscribe(() =>
        {
            if (bind.FirmingBattleUI.gameObject.activeSelf)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    battleUIRefresh(items[i]);
                }
            }
        });

        OnDisposed.SubscribeOnce(s);
    }

    /// <summary>
    /// Fills a battle upgrade row from the user's level, the table value at that level and the cost
    /// in that level's table entry. At max level, the cost text and the button are left as they
    /// were, under the max mask.
    /// </summary>
    private void battleUIRefresh(UIFirmingBattleItem b)
    {
        int lv = up.BattleLevelDic[b.Itemtype];
        long cost = getBattleLevelUpCost(b.Itemtype, lv);
        bool isGold = isGoldBattleFirm(b.Itemtype);

        // Max when lv is the last level of the upgrade's table.
        bool isMaxLevel = (lv + 1) == getBattleLevelCount(b.Itemtype);
        float currValue = getBattleFactor(b.Itemtype, lv);
        float levelUpValue = isMaxLevel ? 0 : getBattleFactor(b.Itemtype, lv + 1);

        // The tables hold fractions; the rows show them as percent with at most one decimal.
        b.ItemValue.text = string.Format("{0:##0.#} %", currValue * 100f);
        // The tables hold fractions: a value of 0.125 shows "12.5 %", and a next value of 0.15
        // shows "+ 2.5 %".
        b.LevelUpValue.text = string.Format("+ {0:##0.#} %", (levelUpValue - currValue) * 100f);
        b.Level.text = isMaxLevel ? "MAX" : lv.ToString();
        b.IsMaxLevel = isMaxLevel;
        b.MaxLevelMask.SetActive(isMaxLevel);

        if (!isMaxLevel)
        {
            b.LevelUpCost.text = isGold ? App.Lang.Gold(cost, true) : cost.ToString();

            // Gold upgrades compare against gold, and the others against candy.
            bool enough = (isGold ? up.Gold.Value : up.Gem.Value) >= cost;
            b.LevelUpBttn.enabled = enough;
            b.LevelUpBttn.image.color = enough ? enableColor : Color.gray;
        }
    }

    /// <summary>
    /// Pays the next level of a battle upgrade, gold for the gold upgrades and candy for the
    /// others; false when it is at max or cannot be paid.
    /// </summary>
    private bool levelUpBattleFactor(eBattleFirmType type)
    {
        int lv = up.BattleLevelDic[type];
        long cost = getBattleLevelUpCost(type, lv);
        bool isGold = isGoldBattleFirm(type);

        // Funds are checked against the same cost that the row showed.
        if ((isGold ? up.Gold.Value : up.Gem.Value) < cost)
            return false;

        bool isLevelUp = false;

        switch (type)
        {
            case eBattleFirmType.AttackPowerGold: isLevelUp = App.LevelUpAddAttackPowerRatio(); break;
            case eBattleFirmType.CriticalChanceGold: isLevelUp = App.LevelUpCriticalChance(); break;
            case eBattleFirmType.CriticalRatioGold: isLevelUp = App.LevelUpCriticalRatio(); break;
            case eBattleFirmType.AddGoldGold: isLevelUp = App.LevelUpAddMoney(); break;
            case eBattleFirmType.AttackPowerGem: isLevelUp = App.LevelUpAddAttackPowerRatioGem(); break;
            case eBattleFirmType.CriticalChanceGem: isLevelUp = App.LevelUpCriticalChanceGem(); break;
            case eBattleFirmType.CriticalRatioGem: isLevelUp = App.LevelUpCriticalRatioGem(); break;
            case eBattleFirmType.AddGoldGem: isLevelUp = App.LevelUpAddMoneyGem(); break;
            case eBattleFirmType.ReduceAutoAttackGem: isLevelUp = App.LevelUpAutoAttackReduceRatio(); break;
        }

        if (!isLevelUp)
            return false;

        // Status values are refreshed before the payment, because the OnAddMoney refresh that
        // follows reads them.
        App.GameData.RefreshStatusValues();

        // The rows refresh on the money change, with the new level already in place.
        if (isGold)
            changeGold(-cost, true, false);
        else
            changeGem(-cost, true, false);

        return true;
    }

    /// <summary>
    /// Only these four types cost gold; every other battle type costs candy.
    /// </summary>
    private bool isGoldBattleFirm(eBattleFirmType type)
    {
        return type == eBattleFirmType.AttackPowerGold || type == eBattleFirmType.CriticalChanceGold
            || type == eBattleFirmType.CriticalRatioGold || type == eBattleFirmType.AddGoldGold;
    }

    /// <summary>
    /// The gold types share BattleFactorDic, ReduceAutoAttackGem has AutoAttackTimeDic, and the
    /// other candy types share BattleFactorGemDic. A table's entry count is that upgrade's number
    /// of levels.
    /// </summary>
    private int getBattleLevelCount(eBattleFirmType type)
    {
        GameData gd = App.GameData;

        if (isGoldBattleFirm(type))
            return gd.BattleFactorDic.Count;
        if (type == eBattleFirmType.ReduceAutoAttackGem)
            return gd.AutoAttackTimeDic.Count;
        return gd.BattleFactorGemDic.Count;
    }

    /// <summary>
    /// The cost of leaving level lv is stored in table entry lv.
    /// </summary>
    private long getBattleLevelUpCost(eBattleFirmType type, int lv)
    {
        GameData gd = App.GameData;

        if (isGoldBattleFirm(type))
            return gd.BattleFactorDic[lv].Cost;
        if (type == eBattleFirmType.ReduceAutoAttackGem)
            return gd.AutoAttackTimeDic[lv].GemCost;
        return gd.BattleFactorGemDic[lv].GemCost;
    }

    private float getBattleFactor(eBattleFirmType type, int lv)
    {
        GameData gd = App.GameData;

        switch (type)
        {
            case eBattleFirmType.AttackPowerGold: return gd.BattleFactorDic[lv].AddAttackPowerRatio;
            case eBattleFirmType.CriticalChanceGold: return gd.BattleFactorDic[lv].CriticalChance;
            case eBattleFirmType.CriticalRatioGold: return gd.BattleFactorDic[lv].CriticalRatio;
            case eBattleFirmType.AddGoldGold: return gd.BattleFactorDic[lv].AddMoney;
            case eBattleFirmType.AttackPowerGem: return gd.BattleFactorGemDic[lv].AddAttackPowerRatio;
            case eBattleFirmType.CriticalChanceGem: return gd.BattleFactorGemDic[lv].CriticalChance;
            case eBattleFirmType.CriticalRatioGem: return gd.BattleFactorGemDic[lv].CriticalRatio;
            case eBattleFirmType.AddGoldGem: return gd.BattleFactorGemDic[lv].AddMoney;
            // The default branch serves ReduceAutoAttackGem and any other type, reading the auto
            // attack table.
            default: return gd.AutoAttackTimeDic[lv].ReduceRatio;
        }
    }
    #endregion

    /// <summary>
    /// One row per invention, cloned from the template; the pick button levels up a random
    /// invention for candy and each row's sell button sells its levels back.
    /// </summary>
    private void initializeInventionUI()
    {
        var item = bind.InventionUI.Item.gameObject;
        var parentT = item.transform.parent;

        // One row for each value of the enum.
        var types = (eInvention[])Enum.GetValues(typeof(eInvention));

        for (int i = 0; i < types.Length; i++)
        {
            GameObject itemCopy = null;

            // The template itself becomes the first row; only later rows are cloned.
            if (i > 0)
            {
                itemCopy = Instantiate(item);
                itemCopy.name = string.Format("Invention Item {0}", i);
                itemCopy.transform.SetParent(parentT);
                itemCopy.transform.localScale = Vector3.one;
            }
            else
            {
                itemCopy = item;
            }

            UIInventionItem itemInfo = itemCopy.GetComponent<UIInventionItem>();
            itemInfo.Type = types[i];
            // The invention's int value doubles as its name id.
            itemInfo.NameID = (int)types[i];

            inventionSellBttnDic.Add(itemInfo.SellButton, itemInfo);

            var sellSub = itemInfo.SellButton.OnClickAsObservable().Subscribe(_ => showInventionSellPopup(itemInfo));
            OnDisposed.SubscribeOnce(sellSub.Dispose);
        }

        var pickSub = bind.InventionUI.AddInvention.OnClickAsObservable().Subscribe(_ =>
        {
            // With every invention at max the button stays enabled under its mask: the pick takes
            // nothing and gives nothing.
            if (isInventionAllMax || !changeGem(-App.GameData.InventionPickGemCost, true, false))
                return;

            // The pick raises a random invention by one level and stamps the time of that level.
            eInvention type = getRandomInvention();
            up.InventionLevelDic[type]++;
            up.InventionDateDic[type] = App.CurrentTime;
            App.GameData.RefreshStatusValues();

            inventionListRefresh();
        });
        OnDisposed.SubscribeOnce(pickSub.Dispose);

        // Only the pick button is refreshed on a money change, and only while the panel is open.
        var s = OnAddMoney.Subscribe(() =>
        {
            if (bind.InventionUI.gameObject.activeSelf)
            {
                inventionPickButtonRefresh();
            }
        });
        OnDisposed.SubscribeOnce(s);

        inventionListRefresh();
    }

    /// <summary>
    /// Asks before selling an invention; Yes gives back its sell price in candy and sets it back
    /// to level 0.
    /// </summary>
    private void showInventionSellPopup(UIInventionItem itemInfo)
    {
        // Confirms selling an invention. Yes, No and a touch on the background each close the
        // popup, and closing disposes all three subscriptions, so the other buttons cannot fire
        // later.
        UIInventionSellPopup popup = bind.InventionUI.SellPopup;

        App.FadeInWindow(popup.gameObject).Subscribe(_ =>
        {
            List<IDisposable> disposer = new List<IDisposable>();

            Action close = () =>
            {
                for (int i = 0; i < disposer.Count; i++)
                {
                    disposer[i].Dispose();
                }

                App.FadeOutWindow(popup.gameObject).Subscribe();
            };

            disposer.Add(popup.Yes.OnClickAsObservable().First().Subscribe(yes =>
            {
                eInvention type = itemInfo.Type;

                // The price is worked out from the current level before the level is set back to
                // 0; reversing these two lines would pay the price for level 0.
                changeGem(getInventionSellPrice(type, up.InventionLevelDic[type]), true, true);
                up.InventionLevelDic[type] = 0;
                App.GameData.RefreshStatusValues();

                inventionListRefresh();
                close();
            }));
            disposer.Add(popup.No.OnClickAsObservable().First().Subscribe(no => close()));
            disposer.Add(popup.Background.OnClickAsObservable().First().Subscribe(no => close()));
        });
    }

    /// <summary>
    /// Makes the user's zombies in the lobby; dispatched ones stay hidden until they come back.
    /// </summary>
    private IEnumerator createUserZombies()
    {
        // App keeps this as the parent of the lobby zombies, and releaseNewbie parents new zombies
        // to it.
        zombieParent = App.SetZombieParent(new GameObject("Zombies"));
        zombieParent.transform.SetParent(bind.transform);

        List<Zombie> zombies = new List<Zombie>();
        List<ZombieStatus> statuses = App.GetUserZombies();
        Vector4 fence = CommonResources.LobbyFence;

        for (int i = 0; i < statuses.Count; i++)
        {
            ZombieStatus status = statuses[i];

            GameObject zomGo = Instantiate(status.Prefab);
            zomGo.transform.SetParent(zombieParent.transform);
            // Each zombie starts at a random point inside the fence: x to y across, and z to w up.
            zomGo.transform.position = new Vector3(UnityEngine.Random.Range(fence.x, fence.y), UnityEngine.Random.Range(fence.z, fence.w), 0f);

            Zombie zom = zomGo.GetComponent<Zombie>();
            zom.SetZombieStatus(status, eScene.Lobby);
            // Dispatched zombies are also made and set strolling before being hidden, so they are
            // ready when shown again.
            zomGo.SetActive(true);
            zom.InitializeState(ePawnState.Lobby_Stroll);

            if (status.LobbyData.IsDispatched)
                zomGo.SetActive(false);

            zombies.Add(zom);

            // One zombie is made per frame, which spreads the instantiation over several frames.
            yield return null;
        }

        // App gets the list only after every zombie has been made.
        App.SetCurrentZombies(zombies);
    }

    /// <summary>
    /// Shows what the account level unlocks: the Overload product, from level 35.
    /// </summary>
    private void funcByAccountLevel()
    {
        // Refreshes the Overload rows of the product panel after an account level change.
        var items = bind.FirmingProductUI.Item;

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].Itemtype == eProductFirmType.Overload)
            {
                productUIRefresh(items[i]);
            }
        }
    }

    /// <summary>
    /// While the overload lasts, merges the first pair that can be merged every
    /// OverloadCompositeTime seconds.
    /// </summary>
    private IEnumerator overloadComposite()
    {
        // The timer adds frame time and resets to 0 when it fires, so any overshoot past the
        // interval is dropped. The loop ends once OverloadRemainTime is no longer positive, and
        // this coroutine never lowers that value itself.
        float timer = 0f;

        while (up.OverloadRemainTime > TimeSpan.Zero)
        {
            timer += Time.deltaTime;

            if (timer >= App.GameData.OverloadCompositeTime)
            {
                timer = 0f;

                int state;
                App.AutoCompositeZombie(out state);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Adds one newbie to the stack every NewbieProductTime seconds, up to MaxZombieStackCount.
    /// </summary>
    private IEnumerator productTimeUpdate()
    {
        // The newbie timer lives in up, so its progress is kept between calls. It advances only
        // while the stack is below its maximum. Each newbie made gives ProductExp, and
        // changeAccountLevel is called for each level gained.
        while (true)
        {
            if (up.NewbieStackCount < App.GameData.MaxZombieStackCount)
            {
                up.NewbieTimer += Time.deltaTime;

                if (up.NewbieTimer >= App.GameData.NewbieProductTime)
                {
                    up.NewbieTimer = 0f;
                    up.NewbieStackCount++;
                    bind.CurrentStackText.text = string.Format("({0}", up.NewbieStackCount);

                    App.AddExp(App.GameData.ProductExp, changeAccountLevel);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Unless paused, takes a newbie from the stack into the lobby at the auto product interval,
    /// while there is room.
    /// </summary>
    private IEnumerator autoProductTimeUpdate()
    {
        // The interval is read each frame from the table row for the current AutoProductTime
        // level, so a level-up takes effect at once. The timer resets even when releaseNewbie does
        // nothing because the stack is empty or the lobby is full.
        while (true)
        {
            if (!up.PauseAutoProduct)
            {
                up.AutoProductNewbieTimer += Time.deltaTime;

                float productTime = App.GameData.ProductAutoDic[up.ProductLevelDic[eProductFirmType.AutoProductTime]].AutoProductTime;

                if (up.AutoProductNewbieTimer >= productTime)
                {
                    up.AutoProductNewbieTimer = 0f;
                    releaseNewbie();
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Takes one newbie out of the stack into the lobby, where it walks in from the machine, while
    /// the stack holds one and the lobby has room; the machine's touch and auto product use it.
    /// </summary>
    private void releaseNewbie()
    {
        // Both conditions are needed: a newbie in the stack, and fewer zombies than the lobby
        // holds.
        if (up.NewbieStackCount > 0 && up.ZombieList.Count < App.GameData.MaxZombieInvenCount)
        {
            up.NewbieStackCount--;
            bind.CurrentStackText.text = string.Format("({0}", up.NewbieStackCount);

            ZombieStatus status = App.GetNewbie();
            GameObject zomGo = Instantiate(status.Prefab);
            zomGo.transform.SetParent(App.ZombieParent.transform);
            zomGo.transform.position = App.NewbieStartTransform.position;

            Zombie zom = zomGo.GetComponent<Zombie>();
            // The zombie is registered with App before it is activated and given its create state.
            App.AddUserZombies(zom, status);
            zomGo.SetActive(true);
            zom.InitializeState(ePawnState.Lobby_Create);

            bind.CurrentZomCountText.text = up.ZombieList.Count.ToString();
        }
    }

    /// <summary>
    /// Unless paused, merges the first pair of zombies that can be merged at the auto composite
    /// interval.
    /// </summary>
    private IEnumerator autoCompositeTimeUpdate()
    {
        // Works like autoProductTimeUpdate, but uses the AutoCompositeTime level's interval and
        // merges instead of releasing.
        while (true)
        {
            if (!up.PauseAutoComposite)
            {
                up.AutoCompositeTimer += Time.deltaTime;

                float compositeTime = App.GameData.ProductAutoDic[up.ProductLevelDic[eProductFirmType.AutoCompositeTime]].AutoCompositeTime;

                if (up.AutoCompositeTimer >= compositeTime)
                {
                    up.AutoCompositeTimer = 0f;

                    int state;
                    App.AutoCompositeZombie(out state);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Every second: hides the buff icons whose time is over and refreshes the reward-ad buttons
    /// of the candy shop by their cooldowns.
    /// </summary>
    private IEnumerator refreshCoolTimeText()
    {
        // Each buff icon shows only while its cool time is still ahead of the clock.
        while (true)
        {
            bind.BuffIconGold.gameObject.SetActive(up.CoolTimeDic[eCoolTime.ADGoldBuff] > App.CurrentTime);
            bind.BuffIconAttack.gameObject.SetActive(up.CoolTimeDic[eCoolTime.ADAttBuff] > App.CurrentTime);
            bind.BuffIconSpeed.gameObject.SetActive(up.CoolTimeDic[eCoolTime.ADSpeedBuff] > App.CurrentTime);

            refreshButton();

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Past stage 50, shows every second how long the showdown stays open, or while it is closed
    /// how long until it opens again; its button takes a touch only while it is open.
    /// </summary>
    private IEnumerator refreshShowdownCoolTimeText()
    {
        // Returns at once unless the cleared stage is past 50.
        if (up.MaxClearedStage <= 50)
            yield break;

        while (true)
        {
            bool isOpen = UIShowdownWindow.IsShowdownOpen();
            DateTime closeTime = up.CoolTimeDic[eCoolTime.ShowdownClose];
            // While open, this counts down to the close time; while closed, to the close time plus
            // the cool time. For example, if it closed at 10:00 with a 2 hour cool time, at 11:30
            // it shows 30 minutes.
            TimeSpan remainTime = (isOpen ? closeTime : closeTime + App.GameData.ShowdownCoolTime) - App.CurrentTime;
            bind.ShowdownButton.CoolTimeText.text = App.Lang.TimeSecToHHMMSS((int)remainTime.TotalSeconds);
            bind.ShowdownButton.Button.interactable = isOpen;

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Shows the library notice icons when a library reward is waiting.
    /// </summary>
    private void checkRewardNotice()
    {
        bind.LibraryMonsterUI.IsExistLibMonReward();
        bind.LibraryZombieUI.IsExistLibZomReward();
    }

    /// <summary>
    /// Called once for each level gained.
    /// </summary>
    private void changeAccountLevel(int level)
    {
        // Shows the new level and refreshes what depends on the level before App broadcasts it.
        bind.AwarenessUI.AccountLevel.text = level.ToString();

        funcByAccountLevel();

        App.RequestLevelUpBroadcast();
    }

    /// <summary>
    /// Pays candy for the next level of a product upgrade; false when it is at max or cannot be
    /// paid. The first level of auto product starts its timer at once. Overload has no level: it
    /// starts an overload once its cool time has passed.
    /// </summary>
    private bool levelUpProductFactor(eProductFirmType type, long cost)
    {
        // Candy is checked against the cost that the caller passes in.
        if (up.Gem.Value < cost)
            return false;

        bool isLevelUp = false;

        switch (type)
        {
            case eProductFirmType.MaxZombieInven: isLevelUp = App.LevelUpMaxZombieInvenCount(); break;
            case eProductFirmType.MaxNewbieStack: isLevelUp = App.LevelUpMaxNewbieStackCount(); break;
            case eProductFirmType.NewbieReduceProductTime: isLevelUp = App.LevelUpNewbieReduceProductTime(); break;
            case eProductFirmType.AutoCompositeTime: isLevelUp = App.LevelUpAutoCompositeTime(); break;
            case eProductFirmType.AutoProductTime: isLevelUp = App.LevelUpAutoProductTime(); break;
            case eProductFirmType.UpgradeChance: isLevelUp = App.LevelUpUpgradeChance(); break;
            // Overload has no App level-up; it succeeds only when its cool time has passed.
            case eProductFirmType.Overload: isLevelUp = up.CoolTimeDic[eCoolTime.Overload] < App.CurrentTime; break;
        }

        if (!isLevelUp)
            return false;

        App.GameData.RefreshStatusValues();

        // The count limits may have changed, so both limit labels are rewritten.
        bind.MaxZombieCountText.text = string.Format("/{0}", App.GameData.MaxZombieInvenCount);
        bind.MaxStackText.text = string.Format("/{0})", App.GameData.MaxZombieStackCount);

        // A level of exactly 1 means the first level was just bought, so the loop starts now;
        // later levels only change the interval that the loop reads each frame.
        if (type == eProductFirmType.AutoProductTime && up.ProductLevelDic[type] == 1)
        {
            bind.AutoProductObj.SetActive(true);
            IDisposable cancel = Observable.FromMicroCoroutine(autoProductTimeUpdate).Subscribe();
            OnDisposed.SubscribeOnce(() => cancel.Dispose());
        }
        else if (type == eProductFirmType.AutoCompositeTime && up.ProductLevelDic[type] == 1)
        {
            bind.AutoCompositeObj.SetActive(true);
            IDisposable cancel = Observable.FromMicroCoroutine(autoCompositeTimeUpdate).Subscribe();
            OnDisposed.SubscribeOnce(() => cancel.Dispose());
        }
        else if (type == eProductFirmType.Overload)
        {
            // Each overload runs for OverloadDuration and can be bought again after its cool time.
            up.OverloadRemainTime = App.GameData.OverloadDuration;
            // The cool time comes from the same table as the ad buffs.
            up.CoolTimeDic[eCoolTime.Overload] = App.CurrentTime + App.GameData.CoolTimeADBuff[eCoolTime.Overload];

            IDisposable cancel = Observable.FromCoroutine(executeOverload).Subscribe();
            OnDisposed.SubscribeOnce(() => cancel.Dispose());
            // UniRx micro coroutines allow only yield return null, which is all that
            // overloadComposite yields; executeOverload runs as a normal coroutine.
            IDisposable cancel2 = Observable.FromMicroCoroutine(overloadComposite).Subscribe();
            OnDisposed.SubscribeOnce(() => cancel2.Dispose());
        }

        // The product rows refresh on the money change, with the new level already in place.
        changeGem(-cost, true, false);

        return true;
    }

    /// <summary>
    /// Pays gold for the next level of a zombie; passing level 100 gives it its first trait.
    /// False when it cannot be paid.
    /// </summary>
    private bool levelUpZombieLevel(int zomID, long cost)
    {
        // When there is not enough gold, changeGold refuses and the level stays as it was.
        if (!changeGold(-cost, true, false))
            return false;

        up.ZombieLevelDic[zomID]++;

        // The first trait comes only once the level is above 100; for example, the step from 100
        // to 101 gives it.
        if (up.ZombieLevelDic[zomID] > 100 && up.ZombieTraitDic[zomID] == eTraitType.NoTrait)
        {
            up.ZombieTraitDic[zomID] = getRandomTrait(eTraitType.NoTrait);
        }

        zombieLevelUpButtonRefresh();

        return true;
    }

    /// <summary>
    /// Pays candy to change a zombie's trait for another one; false when it cannot be paid.
    /// </summary>
    private bool changeZombieTrait(int zomID, int cost)
    {
        if (!changeGem(-cost, true, false))
            return false;

        // The current trait is excluded, so a paid change always gives a different trait.
        up.ZombieTraitDic[zomID] = getRandomTrait(up.ZombieTraitDic[zomID]);

        zombieLevelUpButtonRefresh();

        return true;
    }

    /// <summary>
    /// A trait other than the given one, drawn by the traits' pick chances.
    /// </summary>
    private eTraitType getRandomTrait(eTraitType current)
    {
        // The draw is weighted by PickChance. For example, with A at 10 and B at 30, and C as the
        // current trait, the total is 40; a roll of 25 passes A's running sum of 10 and stops at
        // B's 40, giving B. The last key is the fallback when no running sum reaches the roll.
        var traitDic = App.GameData.TraitDic;
        var keys = new List<eTraitType>();
        int maxValue = 0;

        foreach (var key in traitDic.Keys)
        {
            if (key == current)
                continue;

            keys.Add(key);
            maxValue += traitDic[key].PickChance;
        }

        float rand = UnityEngine.Random.value * maxValue;
        int compareValue = 0;

        foreach (var key in keys)
        {
            compareValue += traitDic[key].PickChance;

            if (rand <= compareValue)
                return key;
        }

        return keys[keys.Count - 1];
    }

    /// <summary>
    /// The icons keep the place that their card gives them.
    /// </summary>
    private void adjustIconPosition(UIFirmingZombieItem itemInfo)
    {
    }

    /// <summary>
    /// The lobby zombies take no touch while research proceeds, and take it again once it stops.
    /// </summary>
    private void gachaProceed(bool proceed)
    {
        if (proceed)
            SetZombieDisableTouch();
        else
            SetZombieEnableTouch();
    }

    /// <summary>
    /// Opens the research group with its lists brought up to date.
    /// </summary>
    public void OpenResearch()
    {
        // Every research list is brought up to date before the group fades in.
        for (int i = 0; i < bind.FirmingBattleUI.Item.Length; i++)
        {
            battleUIRefresh(bind.FirmingBattleUI.Item[i]);
        }

        productLevelUpButtonRefresh();
        zombieLevelUpButtonRefresh();
        orderFirmingZombieUI();
        inventionListRefresh();

        App.FadeInWindow(bind.FirmingUIGroup).Subscribe();
    }

    /// <summary>
    /// Sets the game mode and shows it chosen in the challenge mission popup.
    /// </summary>
    private void changeGameMode(eGameMode mode)
    {
        up.CurrentGameMode = mode;
        // The toggle is picked by the mode's int value, so the toggles must follow the enum's
        // order.
        bind.NationalTitleUI.Toggles[(int)mode].isOn = true;
    }

    private BalloonOption createBalloonOption(Color bodyMsgColor, Color fillColor, Color bodyBackgroundColor, Color bodyBackgroundOutlineColor, Color anchorColor)
    {
        return new BalloonOption
        {
            BodyMsgColor = bodyMsgColor,
            FillColor = fillColor,
            BodyBackgroundColor = bodyBackgroundColor,
            BodyBackgroundOutlineColor = bodyBackgroundOutlineColor,
            AnchorColor = anchorColor,
        };
    }

    private GameObject Instantiate(GameObject original)
    {
        // Lets the page call Instantiate without a qualifier, as it would inside a MonoBehaviour.
        return UnityEngine.Object.Instantiate(original);
    }

    private void Destroy(GameObject obj)
    {
        UnityEngine.Object.Destroy(obj);
    }
}
