using Ralridor;
using UnityEngine;

/// <summary>
/// Hands out pop-up texts made from its template and takes them back when they are done.
/// </summary>
public class UIPopMsg : MonoBehaviour
{
    public UITextMeshShadow RefPopMsg;

    ObjectPool<UITextMeshShadow> popPool;

    public UITextMeshShadow ShowPopMsg(string msgText)
    {
        if (popPool == null)
        {
            RefPopMsg.gameObject.SetActive(false);
            popPool = new ObjectPool<UITextMeshShadow>(5, () =>
            {
                var clone = Instantiate(RefPopMsg.gameObject);
                clone.transform.SetParent(transform);
                return clone.GetComponent<UITextMeshShadow>();
            });
        }

        var pop = popPool.Pop();
        pop.Text.text = msgText;
        return pop;
    }

    public void PushPopMsg(UITextMeshShadow pop)
    {
        pop.gameObject.SetActive(false);
        popPool.Push(pop);
    }
}
