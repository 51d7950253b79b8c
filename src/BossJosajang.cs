/*
 * Tappable bonus character that scrolls down with the stage. Each tap plays an animation and pays
 * gems or gold scaled by the reward rate. When its random tap count runs out, it runs off sideways
 * and destroys itself once off screen. Spawn creates it from a prefab under a parent, and Init
 * sets the reward rate, facing and tap count. Separately, setting IsStroll with WannaGo eases it
 * toward that point.
 */
using UnityEngine;

public class BossJosajang : MonoBehaviour
{
    public Animator Animator;
    public float StageMoveSpeed;

    private bool isWalk;
    public bool IsWalk
    {
        get { return isWalk; }
        set
        {
            isWalk = value;

            if( isWalk )
                Animator.SetBool("IsMove", true);
            else
                Animator.SetBool("IsMove", false);
        }
    }
    public Vector2 WannaGo { get; set;}
    public bool IsStroll;
    private bool isRun;


    private Vector2 faceDir = Vector2.left;
    private bool fakeRunDir;

    private int HP;
    private int rewardRate = 1;
    private string[] TriggerName = new string[] { "Damage", "Attack" };

    public static BossJosajang Spawn(Vector2 _pos, Transform _parent)
    {   
        var newObj = GameObject.Instantiate(App.Instance.FXElements.BossJo.gameObject);
        newObj.transform.SetParent(_parent);

        newObj.transform.position = _pos;

        return newObj.GetComponent<BossJosajang>();
    }

    public void Init(int _rewardRate)
    {
        rewardRate = _rewardRate;

        // Faces toward the middle: a spawn right of x=0 looks left, otherwise right.
        if (transform.position.x > 0)
        {
            Animator.SetBool("IsRight", false);
            faceDir = Vector2.left;
        }
        else
        {
            Animator.SetBool("IsRight", true);
            faceDir = Vector2.right;
        }

        // Integer Range excludes its upper bound, giving 1 to 6 taps.
        HP = UnityEngine.Random.Range(1, 7);
        // Roughly half of them turn back once while fleeing, see Update.
        fakeRunDir = UnityEngine.Random.value < 0.5 ? true : false;
        Animator.SetBool("IsMove", false);
    }

    public bool IsInBound( Vector2 inputPos )
    {
        // Hit test is a circle of radius 0.85 centred 0.11 above the pivot.
        Vector2 pos = transform.position;
        pos.y += 0.11f;

        var distance = (pos - inputPos).magnitude;
        if( distance <= 0.85f )
            return true;
        return false;
    }

    void Update()
    {
        // Until it starts walking it scrolls down at the stage speed; walking without running
        // moves it only through strolling.
        if (!IsWalk)
        {
            var pos = transform.position;            
            pos.y -= Time.deltaTime * this.StageMoveSpeed;
            transform.position = pos;
        }
        else
        {
            if (isRun)
            {
                Vector2 pos = transform.position;
                pos += faceDir * Time.deltaTime * 4f;

                transform.position = pos;

                // A fake run reverses once near the centre: each frame it flips if the absolute x
                // is below a random value up to 2, then clears the flag so it never flips again.
                if (fakeRunDir)
                {
                    if (Mathf.Abs(pos.x) < UnityEngine.Random.value * 2f)
                    {
                        fakeRunDir = false;
                        if (faceDir.x > 0f)
                        {
                            Animator.SetBool("IsRight", false);
                            faceDir = Vector2.left;
                        }
                        else
                        {
                            Animator.SetBool("IsRight", true);
                            faceDir = Vector2.right;
                        }
                    }
                }

                // Beyond 10 units to either side it is removed.
                if (Mathf.Abs(pos.x) > 10f)
                {
                    this.gameObject.SetActive(false);
                    Destroy(this.gameObject);
                }
            }
        }

        if (IsStroll)
        {
            Vector2 myPos = transform.position;
            // A frame-scaled Lerp covers a shrinking share of the remaining gap each frame, so the
            // 0.3 cutoff is what ends the stroll.
            myPos = Vector2.Lerp(myPos, WannaGo, Time.deltaTime * 0.75f);
            transform.position = myPos;

            if ((WannaGo - myPos).magnitude < 0.3f)
            {
                IsStroll = false;
                IsWalk = false;
            }
        }
    }

    void OnMouseDown()
    {
        // Once its taps are spent it runs away and pays no more.
        if (HP <= 0)
            return;

        IsStroll = false;

        // 20% chance: index 0 fires Damage and pays gems, otherwise Attack fires and gold is paid.
        int trig = UnityEngine.Random.value < 0.2 ? 0 : 1;
        Animator.SetTrigger(TriggerName[trig]);

        App.Instance.BattleDmgFX.PopBattleObj(transform.position);

        if (trig == 0) // Gem
        {
            // Integer Range gives 1 to 29 gems.
            int val = UnityEngine.Random.Range(1, 30);
            CommonResources.PopupGemReward.Value += val;

            // 보석
            UICandy candy = App.Instance.BattleCandy.PopBattleObj(transform.position);
            candy.Gem = val;

            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_CoinDrop");
        }
        else // gold
        {
            // Rolls 1 to 1999 times the reward rate; AddPopupGold writes the amount the coin shows
            // back into val.
            long val = UnityEngine.Random.Range(1, 2000) * this.rewardRate;
            CommonResources.AddPopupGold(val, out val);
            UIGoldCoin g = App.Instance.BattleGoldCoin.PopBattleObj(transform.position);
            g.Gold = val;

            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_CoinDrop");
        }

        // The last tap makes it run away in its current facing.
        HP--;
        if (HP <= 0)
        {
            IsWalk = true;
            isRun = true;
        }
    }
}
