/*
 * Relays animation state exits to game code: when the state it sits on ends, it sends
 * OnFinishAniState with the configured StateType to the animator's GameObject.
 */
using UnityEngine;

public class AniStateBehaviour : StateMachineBehaviour
{
        public ePawnState StateType;

        public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {

        }

        public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
                animator.gameObject.SendMessage("OnFinishAniState", StateType);
        }

        public override void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
        {
        }

}
