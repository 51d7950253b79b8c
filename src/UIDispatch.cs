/*
 * Builds the dispatch screen. It lists the owned zombies, one entry per ZombieID with a
 * remaining-copy count, and offers a row of slots, a duration slider and an expected-gold total.
 * RefreshInfo reads the account level's DispatchDic row (time limit, highest allowed ZombieID,
 * slot count), rebuilds the entries and subscribes every button, keeping each subscription in
 * cancelers. OnDisable destroys the entries and slot icons and disposes of those subscriptions, so
 * RefreshInfo must run again before each use, and Awake must run before it to build Slots.
 * PushToSlot and PopInSlot keep a slot's ZomInSlot, CandidZombie and the entry's RemainCount in
 * step, then recompute the gold.
 */
using UnityEngine;
using UnityEngine.UI;
using Prilarix;
using System.Collections.Generic;
using UnityEngine.Rendering;
using System;
using UniRx;
using UniRx.Triggers;


public class UIDispatch : MonoBehaviour {

    /// <summary>
    /// One slot for each zombie that the largest dispatch row allows.
    /// </summary>
    public Button[] SlotButtons = new Button[10];
    public Transform ItemParent;

    public Text LimitDiscript;
    public Button AutoPutBttn;
    public Text ExpectGoldText;
    public Slider TimeSlider;
    public Text TimeText;
    public Button GoButton;
    public GameObject EmptyText;

    public List<SlotSet> Slots { get; set; }
    /// <summary>
    /// Holds one entry per distinct ZombieID. PushToSlot and PopInSlot index it by id, so every id
    /// that goes into a slot must have an entry here.
    /// </summary>
    Dictionary<int, UIDispatchItem> itemList = new Dictionary<int, UIDispatchItem>();

    UserProperty up;
    GameData gd;
    App App;

    /// <summary>
    /// Minutes per slider unit, chosen in RefreshInfo from the account level's time limit.
    /// </summary>
    int timeStep;

    /// <summary>
    /// With the slider at 4 and a step of 30, this gives 120 minutes.
    /// </summary>
    public int CurrentSetMinute { get { return Mathf.RoundToInt(TimeSlider.value * timeStep); } }

    /// <summary>
    /// The zombie instances chosen for the dispatch. The select handler stops adding once the count
    /// reaches the level's AllowCount.
    /// </summary>
    public List<Zombie> CandidZombie { get; set; }


    void Awake()
    {
        up = App.Instance.UserProperty;
        gd = App.Instance.GameData;
        App = App.Instance;
        CandidZombie = new List<Zombie>();

        Slots = new List<SlotSet>();
        for (int i = 0; i < SlotButtons.Length; i++)
        {
            // Each slot button's first child holds the slot icon; it is scaled up 20 times.
            var child = SlotButtons[i].transform.GetChild(0);
            child.transform.localScale = Vector3.one * 20f;
            Slots.Add(new SlotSet()
            {
                Button = SlotButtons[i],
                ZomInSlotParent = child
            });
        }
    }


    #region slot
    public class SlotSet
    {
        public Button Button;
        public Transform ZomInSlotParent;
        public Zombie ZomInSlot;
    }
    #endregion

    /// <summary>
    /// Stays a no-op until the end of RefreshInfo, so a slider callback that fires during setup
    /// updates the time text without computing gold.
    /// </summary>
    Action refreshExpectGold = () => { };
    /// <summary>
    /// Collects every subscription that RefreshInfo makes; OnDisable disposes of each one.
    /// </summary>
    List<IDisposable> cancelers = new List<IDisposable>();
    public void RefreshInfo()
    {
        var accountLevel = up.AccountLevel;

        var limitTime = gd.DispatchDic[accountLevel].Minutes;
        int maxAllowZombieID = gd.DispatchDic[accountLevel].MaxAllowZombieID;
        int allowCount = gd.DispatchDic[accountLevel].AllowCount;

        List<Zombie> zombies = App.GetCurrentZombies();
        // Descending by ZombieID, so copies of the same id sit next to each other (the counting
        // loop below relies on this) and higher ids are listed first.
        zombies.Sort((zom1, zom2) => zom2.ZombieID.CompareTo(zom1.ZombieID));

        // Slots are emptied before itemList is cleared, because PopInSlot still looks up the
        // entries to restore their counts.
        ClearAllSlots();
        itemList.Clear();

        var canceler = AutoPutBttn.OnClickAsObservable().Subscribe(_ =>
        {
            GetAutoPutSlots();
            App.Sound.Fx.Play(eSFXType.UI, "UI_DispatchAddZombie");
        });

        cancelers.Add(canceler);

        // Only the first allowCount slots (their parent objects) are shown; the rest are hidden.
        for (int i = 0; i < Slots.Count; i++)
        {
            if (i < allowCount)
            {
                Slots[i].Button.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                Slots[i].Button.transform.parent.gameObject.SetActive(false);
            }
        }

        foreach (var slot in Slots)
        {
            // Tapping an empty slot changes nothing, because PopInSlot returns early, but the
            // sound still plays.
            var cancel1 = slot.Button.OnClickAsObservable().Subscribe(_ =>
            {
                PopInSlot(slot);
                App.Sound.Fx.Play(eSFXType.UI, "UI_DispatchDelZombie");
            });
            cancelers.Add(cancel1);
        }

        LimitDiscript.text = string.Format(App.Lang.Word(9000021), App.Lang.Word(maxAllowZombieID));

        // Limits over 300 step by 60, over 90 by 30, otherwise by 10. For example, a limit of 120
        // gives a step of 30 and a slider maximum of 4, i.e. 120 minutes.
        timeStep = limitTime > 300 ? 60 : (limitTime > 90 ? 30 : 10);

        TimeSlider.maxValue = Mathf.RoundToInt(limitTime / timeStep);
        // The slider starts at its maximum, the longest allowed dispatch.
        TimeSlider.value = TimeSlider.maxValue;

        Dictionary<int, int> zomLevelDic = up.ZombieLevelDic;

        int count = 0;
        for (int i = 0; i < zombies.Count; i++)
        {
            if (zombies[i].ZombieID > maxAllowZombieID)
                continue;

            // Later copies of an id already built are skipped; the first copy's pass counted them.
            if (itemList.ContainsKey(zombies[i].ZombieID))
                continue;

            var refZom = zombies[i];

            int refZomID = refZom.ZombieID;

            GameObject prefabZom = App.ZomElements.GetPrefab(refZomID).gameObject;
            var zomObj = Instantiate(prefabZom);

            int zomCount = 1;
            // Counts the run of equal ids after i. For the ids 5, 5, 5, 3, the entry for 5 gets a
            // RemainCount of 3.
            for (int j = i + 1; j < zombies.Count; j++)
            {

                var zom_J = zombies[j];

                if (refZomID == zom_J.ZombieID)
                {
                    zomCount++;
                }
                else
                    break;

            }

            GameObject ItemObj = Instantiate(App.UIElements.DispatchItem.gameObject);
            ItemObj.transform.SetParent(ItemParent);
            ItemObj.transform.localScale = Vector3.one;
            UIDispatchItem item = ItemObj.GetComponent<UIDispatchItem>();

            item.ZombieObj = zomObj;
            zomObj.transform.SetParent(item.ZombieParent);
            zomObj.transform.localPosition = Vector3.zero;
            // A fresh entry is scaled once, by 20, to match the slot icons.
            item.ZombieParent.localScale = item.ZombieParent.localScale * 20f;

            Zombie zomObjZombie = zomObj.GetComponent<Zombie>();
            zomObjZombie.ZombieID = refZom.ZombieID;
            zomObjZombie.LobbyData = refZom.LobbyData;
            zomObjZombie.SetIconMode(false);


            item.RemainCount = zomCount;

            var cancelSelect = item.Select.OnClickAsObservable().Subscribe(_ =>
            {

                // Taps are ignored when every allowed slot is taken or no copy of this id remains.
                if (CandidZombie.Count >= allowCount)
                {
                    return;
                }

                if (item.RemainCount == 0)
                    return;

                // refZom is only the first copy of its run; PushToSlot itself picks a copy that
                // isn't yet chosen.
                PushToSlot(refZom);
                App.Sound.Fx.Play(eSFXType.UI, "UI_DispatchAddZombie");
                
            });
            cancelers.Add(cancelSelect);

            // The level dictionary must contain every listed id, or this indexer throws.
            int zomLevel = zomLevelDic[refZomID];
            // Levels of 1000 and above are shown as MAX.
            string levelDiscription = zomLevel < 1000 ? zomLevel.ToString() : "MAX";

            item.Level.text = string.Format("Lv.{0}", levelDiscription);

            itemList.Add(refZomID, item);

            count++;
        }

        // The empty text shows when no zombie is at or below the allowed id.
        if(count == 0)
        {
            EmptyText.SetActive(true);
        }
        else
            EmptyText.SetActive(false);


        cancelers.Add(TimeSlider.OnValueChangedAsObservable().Subscribe(gauge =>
        {
            TimeText.text = App.Lang.TimeMinToHHMM(CurrentSetMinute);
            refreshExpectGold();
        }));

        refreshExpectGold = RefreshExpectGold;
        // All slots were just cleared, so the expected gold starts at zero.
        ExpectGoldText.text = App.Lang.Gold(0L);
    }

    /// <summary>
    /// Each slotted zombie adds its per-minute reward times a level factor: level × 0.1, truncated,
    /// with a minimum of 1. The sum is multiplied by the slider's minutes. For example, a reward of
    /// 10 at level 25 gives factor 2 and 20 per minute, so 60 minutes yields 1200 gold.
    /// </summary>
    void RefreshExpectGold()
    {
        var zombieDic = gd.ZombieDic;
        long goldPerMinute = 0;
        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i].ZomInSlot == null)
                continue;

            int id = Slots[i].ZomInSlot.ZombieID;
            int perMinute = zombieDic[id].Dispatch1mReward;
            int lvCoef = (int)Mathf.Max(1f, up.ZombieLevelDic[id] * 0.1f);
            goldPerMinute += perMinute * lvCoef;
        }

        long expectGold = goldPerMinute * CurrentSetMinute;

        ExpectGoldText.text = App.Lang.Gold(expectGold);
    }

    /// <summary>
    /// Returns the first slot with no zombie, or -1 when all are filled.
    /// </summary>
    int GetEmptySlot()
    {
        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i].ZomInSlot == null)
            {
                return i;
            }
        }
        return -1;
    }

    public void ClearAllSlots()
    {
        // The list is cleared first, so PopInSlot's search finds nothing to remove; it still
        // destroys each icon and restores each count.
        CandidZombie.Clear();
        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i].ZomInSlot == null)
            {
                continue;
            }
            else
                PopInSlot(Slots[i]);
        }
    }

    /// <summary>
    /// Fills slots from the highest allowed id downward until AllowCount zombies are chosen. It
    /// returns the live CandidZombie list, not a copy.
    /// </summary>
    public List<Zombie> GetAutoPutSlots()
    {
        ClearAllSlots();

        var accountLevel = up.AccountLevel;
        int maxAllowZombieID = gd.DispatchDic[accountLevel].MaxAllowZombieID;
        int allowCount = gd.DispatchDic[accountLevel].AllowCount;

        List<Zombie> zombies = this.App.GetCurrentZombies();
        zombies.Sort((zom1, zom2) => zom2.ZombieID.CompareTo(zom1.ZombieID));


        for (int i = 0; i < zombies.Count; i++)
        {
            int id = zombies[i].ZombieID;
            if (id <= maxAllowZombieID)
            {
                // 가능한 좀비
                PushToSlot(zombies[i]);
                if (CandidZombie.Count == allowCount)
                    break;
            }
        }

        return CandidZombie;
    }

    public void PushToSlot(Zombie refZom)
    {
        // Callers keep CandidZombie below AllowCount before calling, so a free slot is expected
        // here.
        int slot = GetEmptySlot();

        int refZomID = refZom.ZombieID;

        SetZombieInfoInDispatchUIIndex(refZom, slot);
        itemList[refZomID].RemainCount--;

        RefreshExpectGold();

        // Finds the first current zombie with this id that isn't already chosen, so two copies of
        // one id record two different instances.
        var zombies = App.GetCurrentZombies();
        for (int i = 0; i < zombies.Count; i++)
        {
            if (CandidZombie.Contains(zombies[i]))
                continue;

            if (zombies[i].ZombieID == refZomID)
            {
                CandidZombie.Add(zombies[i]);
                break;
            }
        }
    }
    public void PopInSlot(SlotSet slot)
    {
        if (slot.ZomInSlot == null)
            return;

        var dest = slot.ZomInSlot.gameObject;

        // Destroy is deferred to the end of the frame, so ZomInSlot can still be read below.
        Destroy(dest);

        int zomID = slot.ZomInSlot.ZombieID;

        // Removes the first chosen zombie with the same id; copies of one id are treated as
        // interchangeable.
        for (int i = 0; i < CandidZombie.Count; i++)
        {
            if (CandidZombie[i].ZombieID == zomID)
            {
                CandidZombie.Remove(CandidZombie[i]);
                break;
            }
        }
        slot.ZomInSlot = null;

        itemList[zomID].RemainCount++;

        RefreshExpectGold();
    }

    /// <summary>
    /// Destroys every list entry and slot icon and disposes of all subscriptions, leaving nothing
    /// from the previous RefreshInfo.
    /// </summary>
    void OnDisable()
    {
        List<int> keys = new List<int>(itemList.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            Destroy(itemList[keys[i]].gameObject);
        }

        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i].ZomInSlot == null)
                continue;

            Destroy(Slots[i].ZomInSlot.gameObject);
            Slots[i].ZomInSlot = null;
        }

        foreach (var canceler in cancelers)
        {
            canceler.Dispose();
        }
    }

    /// <summary>
    /// Shows dispatch INDEX (the user has the one, 0): open for picking, or, while it is away, its
    /// duration and gold with the picking locked; the Go button then asks to call it back.
    /// </summary>
    public void SetZombieInfoByZombieIndex(int index, bool isDispatched)
    {
        AutoPutBttn.interactable = !isDispatched;
        TimeSlider.interactable = !isDispatched;

        if (isDispatched)
        {
            EmptyText.SetActive(false);
            // While a dispatch is away, the time and gold shown come from the saved dispatch, not
            // from the slider or the slots.
            TimeText.text = App.Lang.TimeMinToHHMM(up.Dispatch.Duration);
            ExpectGoldText.text = App.Lang.Gold(up.Dispatch.GoldReward);
        }
    }

    /// <summary>
    /// Puts an icon copy of the zombie in the slot.
    /// </summary>
    public void SetZombieInfoInDispatchUIIndex(Zombie refZom, int slot)
    {
        var prefabZom = App.ZomElements.GetPrefab(refZom.ZombieID).gameObject;
        var zomObj = Instantiate(prefabZom);

        Zombie zombie = zomObj.GetComponent<Zombie>();
        zombie.ZombieID = refZom.ZombieID;
        zombie.LobbyData = refZom.LobbyData;
        // Raised by 10 over the prefab's sorting order, so the icon draws above things sorted at
        // the prefab's level.
        zombie.GetComponent<SortingGroup>().sortingOrder += 10;
        zombie.SetIconMode(true);

        // Placed under the slot's holder, which Awake scaled up 20 times.
        zomObj.transform.SetParent(Slots[slot].ZomInSlotParent);
        zomObj.transform.localPosition = Vector3.zero;
        Slots[slot].ZomInSlot = zombie;
    }
}
