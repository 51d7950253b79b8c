/*
 * Shows every object in ViewGroup while this component is enabled and hides them all when it is
 * disabled.
 */
using UnityEngine;
using Prilarix;

public class UIInventionScrollView : MonoBehaviour
{
    public GameObject[] ViewGroup;

    void OnEnable()
    {
        foreach (var obj in ViewGroup)
        {
            obj.SetActive(true);
        }
    }
    void OnDisable()
    {
        foreach (var obj in ViewGroup)
        {
            obj.SetActive(false);
        }
    }
}
