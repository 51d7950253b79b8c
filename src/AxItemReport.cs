using UnityEngine;

/// <summary>
/// One item of the research report list, with the routine that plays it.
/// </summary>
public class AxItemReport : MonoBehaviour
{
    public void StopRoutine()
    {
        StopAllCoroutines();
    }
}
