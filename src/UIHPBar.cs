using UnityEngine;

/// <summary>
/// A monster's HP or shield bar: the gauge is stretched across by the fill, from 0 to 1.
/// </summary>
public class UIHPBar : MonoBehaviour
{
    public Transform Gauge;

    float value;
    public float Value
    {
        get { return value; }
        set
        {
            this.value = value;
            Gauge.localScale = new Vector3(value, 1f, 1f);
        }
    }
}
