/*
 * Hides its GameObject at Start in player builds, keeping it active only in the editor.
 */
using UnityEngine;

public class DevelopFunction : MonoBehaviour {

        void Start()
        {
                if (!Application.isEditor)
                {
                        gameObject.SetActive(false);
                }
        }
}
