using UnityEngine;

/// <summary>
/// What a speech balloon shows: its text and its colours.
/// </summary>
public class BalloonOption
{
    public string BodyText;
    public Color BodyMsgColor;
    public Color FillColor;
    public Color BodyBackgroundColor;
    public Color BodyBackgroundOutlineColor;
    public Color AnchorColor;
}
