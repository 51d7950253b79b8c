using UnityEngine;

/// <summary>
/// 몬스터 도감 캐릭터 스트라이프
/// </summary>
public class UILibraryMonsterLine : MonoBehaviour
{
    /// <summary>
    /// Slots of one row, filled from index 0 in ID order; it needs as many entries as the tab
    /// places per row.
    /// </summary>
    public UILibraryMonsterItem[] MonItem = new UILibraryMonsterItem[5];
}
