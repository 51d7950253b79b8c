/*
 * Settings object read by UIWindowElement.SetText; by default it gives a 150 by 100 window with
 * left and right buttons shown, the middle one hidden and no margin.
 */
using System;

public class UIWindowInfo
{
    public bool IsQuitGameWindow = false;

    public string Title;
    public string Content;

    public string LBttnText;
    public string MBttnText;
    public string RBttnText;

    public int WidthSize = 150;
    public int HeightSize = 100;

    public bool LBActive = true;
    public bool MBActive = false;
    public bool RBActive = true;

    public bool UseMargin = false;
    public int MarginPos = 1;

    public Action LBttnAction;
    public Action MBttnAction;
    public Action RBttnAction;
    public Action BackAction;
}
