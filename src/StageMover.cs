/*
 * Endless vertical scrolling background built from two stacked copies of a stage prefab.
 * CreateStageObj places the copies one above the other and starts a per-frame scroll at MoveSpeed.
 * Whenever a copy falls fully below the bottom, it is moved on top of the other. ReplaceStageObj
 * disposes the current subscription and copies and rebuilds from a new prefab, so CreateStageObj
 * must have run first.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class StageMover : MonoBehaviour
{
    GameObject[] stageObj = new GameObject[2];
    float stageHeightHalf;

    IDisposable stageMoveCancel;

    public float MoveSpeed { get; set; }
    public int CurrentMapID { get; set; }


    public void ReplaceStageObj(GameObject _stage)
    {
        stageMoveCancel.Dispose();

        foreach( var p in stageObj )
            GameObject.Destroy(p);

        CreateStageObj(_stage);
    }

	public void CreateStageObj(GameObject _stage)
	{
        for( int id = 0; id < stageObj.Length; id++ )
        {
            stageObj[id] = Instantiate(_stage);
            stageObj[id].transform.parent = transform;
        }

        // Copy 0 is centred at half height so its bottom edge sits at y=0; copy 1 goes one full
        // height above it.
        stageHeightHalf = stageObj[0].GetComponent<Renderer>().bounds.size.y * 0.5f;
        stageObj[0].transform.position = new Vector3(0, stageHeightHalf, 0);
        stageObj[1].transform.position = getNextBackPos(1);
        // Lets components in the new copies place themselves for their starting position.
        foreach( var p in stageObj )
            p.BroadcastMessage("OnPosChanged", SendMessageOptions.DontRequireReceiver);

        // Wide3_4 screens stretch both copies 10% horizontally.
        if( PhoneInfo.ScreenType == eScreenType.Wide3_4 )
        {
            var scale = stageObj[0].transform.localScale;
            scale.x *= 1.1f;
            stageObj[0].transform.localScale = scale;
            stageObj[1].transform.localScale = scale;
        }

        stageMoveCancel = 
            this.UpdateAsObservable().Subscribe(_ =>
            {
                for (int id = 0; id < stageObj.Length; id++)
                    moveBackground(id);
            });
    }

    /// <summary>
    /// Sends one of three effect messages to both copies for index 0, 1 or 2; other values send
    /// nothing.
    /// </summary>
    public void DoSomethingSpecialToMap( int index )
    {
        for (int id = 0; id < stageObj.Length; id++)
        {
            if (index == 0)
                stageObj[id].BroadcastMessage("FirstMapFX", SendMessageOptions.DontRequireReceiver);
            else if( index == 1 )
                stageObj[id].BroadcastMessage("ZoomMapFX", SendMessageOptions.DontRequireReceiver);

            if (index == 2)
                stageObj[id].BroadcastMessage("FinishMapFX", SendMessageOptions.DontRequireReceiver);

        }
    }


	void moveBackground( int id )
    {
        var pos = stageObj[id].transform.position;
        pos.y -= Time.deltaTime * MoveSpeed;

        // Example: with half height 5, a copy at y -4.9 stepping 0.2 would reach -5.1, so it is
        // put 10 above the other copy and the recursive call applies this frame's step from there.
        if( pos.y < -stageHeightHalf )
        {
            stageObj[id].transform.position = getNextBackPos(id);
            moveBackground(id);

            // Broadcast from the mover so components on both copies can react to the wrap.
            BroadcastMessage("OnPosChanged", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            stageObj[id].transform.position = pos;
        }
    }

    Vector3 getNextBackPos( int nextID )
    {        
        int targetID = nextID == 0 ? 1 : 0;
        var pos = stageObj[targetID].transform.position;
        pos.y += stageHeightHalf * 2f;
        return pos;
    }
}
