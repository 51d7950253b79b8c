using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// A text that pops up over the field and drifts up or down for its life time.
/// </summary>
public class UITextMeshShadow : MonoBehaviour
{
    public enum eMoveType { Up, Down }

    public Text Text;

    public float MoveSpeed { get; set; }
    public float LifeTime { get; set; }

    public int FontSize
    {
        get { return Text.fontSize; }
        set { Text.fontSize = value; }
    }

    public Color FontColor
    {
        get { return Text.color; }
        set { Text.color = value; }
    }

    /// <summary>
    /// Moves the text for its life time; the stream says when it is done.
    /// </summary>
    public UniRx.IObservable<Unit> TextShowEvent(eMoveType moveType)
    {
        return Observable.FromCoroutine(() => move(moveType == eMoveType.Up ? Vector3.up : Vector3.down));
    }

    IEnumerator move(Vector3 direction)
    {
        float elapsed = 0f;
        while (elapsed < LifeTime)
        {
            transform.position += direction * MoveSpeed * Time.deltaTime;
            elapsed += Time.deltaTime;
            yield return null;
        }
    }
}
