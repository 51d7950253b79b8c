/*
 * Holds sprite references set in the Inspector for a pawn's head, body and leg parts; it has no
 * logic.
 */
using UnityEngine;

public class PawnOwnResources : MonoBehaviour {
        public Sprite Head_F;
        public Sprite Head_B;

        public Sprite Body_F;
        public Sprite Body_B;

        public Sprite Leg_I;
        public Sprite Leg_M_L;
        public Sprite Leg_M_R;
}
