/*
 * Dialog view that copies a UIWindowInfo onto its widgets. SetText sizes the window and fills the
 * title and content. It shows or hides each of the left, middle and right buttons, setting the
 * label and action of those shown, and places or hides a margin object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowElement : MonoBehaviour
{
    public RectTransform Target;
    public Text Title;
    public Text Content;

    public Text LBttnText;
    public Text MBttnText;
    public Text RBttnText;

    public Button LButton;
    public Button MButton;
    public Button RButton;

    public GameObject Margin;
    
    public Action LBttnAction;
    public Action MBttnAction;
    public Action RBttnAction;

    public void SetText(UIWindowInfo info)
    {
        // The size comes straight from the info, 150 by 100 with its defaults.
        Target.sizeDelta = new Vector2(info.WidthSize, info.HeightSize);
        Title.text = info.Title;
        Content.text = info.Content;

        if (info.LBActive)
        {
            LButton.gameObject.SetActive(true);
            LBttnText.text = info.LBttnText;
            LBttnAction = info.LBttnAction;
        }
        else
        {
            LButton.gameObject.SetActive(false);
        }

        if (info.MBActive)
        {
            MButton.gameObject.SetActive(true);
            MBttnText.text = info.MBttnText;
            MBttnAction = info.MBttnAction;
        }
        else
        {
            MButton.gameObject.SetActive(false);
        }

        if (info.RBActive)
        {
            RButton.gameObject.SetActive(true);
            RBttnText.text = info.RBttnText;
            RBttnAction = info.RBttnAction;
        }
        else
        {
            RButton.gameObject.SetActive(false);
        }

        if (info.UseMargin)
        {
            // The sibling index sets the margin's place among its siblings; MarginPos 1 puts it
            // second.
            Margin.transform.SetSiblingIndex(info.MarginPos);
            Margin.SetActive(true);
        }
        else
        {
            Margin.SetActive(false);
        }
    }
}
