/*
 * Each time the object is enabled, waits one frame and then turns its LayoutGroup off and on
 * again, making the group lay out its children anew.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UILayoutForceUpdate : MonoBehaviour {

    LayoutGroup layoutGroup;

    void Awake()
    {
        layoutGroup = GetComponent<LayoutGroup>();
    }

    void OnEnable()
    {
        StartCoroutine(ForceUpdate());
    }
    IEnumerator ForceUpdate()
    {
        yield return null;
        layoutGroup.enabled = false;
        layoutGroup.enabled = true;
    }
    void OnDisable()
    {
        // Disabling before that frame passes cancels the pending toggle.
        StopAllCoroutines();
    }
}
