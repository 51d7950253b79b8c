/*
 * Base for the monster library tabs. Awake caches the app, its user data and its game data for
 * subclasses. Enabling or disabling the tab shows or hides every object in ViewGroup. OnDestroy
 * disposes the click subscriptions and calls the actions returned by the language subscriptions
 * that subclasses collect while building their slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 몬스터 도감 탭
/// </summary>
public class UILibraryMonsterTab : MonoBehaviour
{
    public Transform ItemParent;
    public GameObject[] ViewGroup;
    public Button TabBttn;

    protected UserProperty up;
    protected GameData gd;
    protected App App;
    protected Broadcaster.MIC onGetReward = new Broadcaster.MIC();
    public Broadcaster OnGetReward { get { return this.onGetReward.Broadcaster; } }
    /// <summary>
    /// One slot per monster ID, filled by a subclass's Initialize and walked by its RefreshUI.
    /// </summary>
    protected Dictionary<int, UILibraryMonsterItem> itemList = new Dictionary<int, UILibraryMonsterItem>();

    protected List<System.IDisposable> cancelers = new List<System.IDisposable>();
    protected List<System.Action> txtCanceler = new List<System.Action>();

    /// <summary>
    /// Translucent blue for a claimable reward; setEnableColor is the same blue fully opaque, and
    /// disableColor is a grey at alpha 51/255.
    /// </summary>
    protected readonly Color enableColor = new Color(61f / 255f, 136f / 255f, 189f / 255f, 102f / 255f);
    protected readonly Color setEnableColor = new Color(61f / 255f, 136f / 255f, 189f / 255f, 1f);
    protected readonly Color disableColor = new Color(51f / 255f, 51f / 255f, 51f / 255f, 51f / 255f);

    private void Awake()
    {
        this.up = App.Instance.UserProperty;
        this.gd = App.Instance.GameData;
        this.App = App.Instance;
    }

    void OnEnable()
    {
        foreach (GameObject o in ViewGroup)
        {
            o.SetActive(true);
        }
    }

    void OnDisable()
    {
        foreach (GameObject o in ViewGroup)
        {
            o.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        foreach (System.IDisposable d in this.cancelers)
        {
            d.Dispose();
        }

        for (int i = 0; i < this.txtCanceler.Count; i++)
        {
            this.txtCanceler[i]();
        }
    }
}
