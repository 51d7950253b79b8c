/*
 * Bonus item that flies across the play area. Initialize places it off one random side, above or
 * below the screen. Each frame it steers through two random points near the centre to an exit on
 * the opposite side, then hides itself. Tapping code tests IsInBoundSize, and subscribing to
 * OnPickedBox plays the stored effect, hides the item, runs the bonus action and emits once the
 * effect finishes.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class StageBonusItem : MonoBehaviour
{
    public Boolean IsEnable { get ; set; }
    public float MoveSpeedRatio { get; set; }
    public Transform Body;

    private eStageBonus bonusType;

    private Action ItemAction;
    private FXDestroySelf preservedItemFX;
    private const float boundRange = 0.8f;

    private IDisposable moveCancel;

    public void Initialize(FXDestroySelf itemFX, Action itemAction, eStageBonus _type)
    {
        preservedItemFX = itemFX;
        preservedItemFX.gameObject.SetActive(false);
        ItemAction = itemAction;
        bonusType = _type;

        var screenFence = CommonResources.PlayFence;
        var screenCenter = CommonResources.PlayCenter;
        var screenTop = CommonResources.ScreenTopPos;
        var screenBottom = CommonResources.ScreenBottomPos;

        // The fence holds the left and right x edges; the start is pushed 2 units further out and
        // the end is the opposite edge. Example: fence (-3, 3) picking -3 starts at -5 and ends at
        // 3.
        float startX = UnityEngine.Random.value <= 0.5f ? screenFence.x : screenFence.y;
        startX = startX < 0 ? startX - 2f : startX + 2f;
        float endX = startX < 0 ? screenFence.y : screenFence.x;


        // Starts 2 to 5 units past the bottom or top and exits 2 units past the other one.
        float startY = UnityEngine.Random.value * 3.0f;
        startY = UnityEngine.Random.value <= 0.5f ? screenBottom - 2f - startY : screenTop + 2f + startY;
        float endY = startY < screenCenter.y ? screenTop + 2f : screenBottom - 2f;

                
        var startPos = new Vector2(startX, startY);
        var movePath = new Vector2[3]
        {
            new Vector2(screenCenter.x + (UnityEngine.Random.value - 0.5f) * 5f, screenCenter.y + (UnityEngine.Random.value - 0.5f) * 5f),
            new Vector2(screenCenter.x + (UnityEngine.Random.value - 0.5f) * 5f, screenCenter.y + (UnityEngine.Random.value - 0.5f) * 5f),
            new Vector2(endX, endY)
        };
        
        transform.position = startPos;

        int movePhase = 0;
        float speed = 0.5f;
        // Movement starts after a random 0 to 1 s delay; the Slerp factor stays zero, and the item
        // never moves, unless MoveSpeedRatio is set above zero.
        moveCancel = this.UpdateAsObservable().Delay(TimeSpan.FromSeconds(UnityEngine.Random.Range(0f, 1f))).Subscribe(_ =>
        {
            
            transform.position = Vector3.Slerp(transform.position, movePath[movePhase], Time.deltaTime * speed * this.MoveSpeedRatio);

            Vector2 curPos = transform.position;
            float distance = (movePath[movePhase] - curPos).magnitude;
            // Within 1 unit a waypoint counts as reached; after the third, the item disables
            // itself and ends this subscription.
            if( distance < 1f )
            {
                ++movePhase;
                if( movePhase == movePath.Length )
                {
                    IsEnable = false;

                    gameObject.SetActive(false);
                    moveCancel.Dispose();
                }
            }
        });
    }

    public UniRx.IObservable<Unit> OnPickedBox()
    {
        // The work runs on each subscription, not when this method is called; the item is hidden
        // and ItemAction invoked before the effect ends.
        return Observable.Create<Unit>( observer =>
        {
            var itemFXPos = transform.position;
            // The all-monsters-dead effect is centred horizontally at the camera's height instead
            // of at the item.
            if (bonusType == eStageBonus.MonsterAllDead)
            {
                itemFXPos.x = 0;
                itemFXPos.y = App.Instance.MainCamera.transform.position.y;
            }

            preservedItemFX.transform.position = itemFXPos;
            preservedItemFX.gameObject.SetActive(true);
            preservedItemFX.Play();
            gameObject.SetActive(false);
            ItemAction();

            Action fxCancel = preservedItemFX.OnFinishFX.Subscribe( () =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            });

            // Disposing stops waiting for the effect's finish notice.
            return Disposable.Create(() =>
            {
                fxCancel();
            } );
        });
        
        
    }

    public Boolean IsInBoundSize(Vector3 pos)
    {
        // Copies this object's z so only the x and y gap to Body is measured against 0.8.
        pos.z = transform.position.z;

        if ((Body.position - pos).magnitude <= boundRange)
            return true;
        return false;
    }

    void OnDestroy()
    {
        this.moveCancel.Dispose();
    }
}
