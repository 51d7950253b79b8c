/*
 * One entry in the dispatch list. Setting RemainCount also rewrites its label, so a value of 3
 * shows "x 3".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Events;

public class UIDispatchItem : MonoBehaviour {

    public Button Select;
    int remainCount;
    public int RemainCount { get { return remainCount; } set { remainCount = value; RemainText.text = string.Format("x {0}", remainCount); } }
    public Text RemainText;

    public Text Level;
    public RectTransform ZombieParent;

    public GameObject ZombieObj;

}
