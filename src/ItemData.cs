using UnityEngine;

/// <summary>
/// Item asset: the id, icon and stack size of one kind of item.
/// </summary>
public class ItemData : ScriptableObject
{
    [Header("Описание предмета")]
    [Tooltip("ID предмета, например: 'match'")]
    public string itemId;
    public Sprite icon;

    [Tooltip("Сколько штук помещается в одну ячейку инвентаря")]
    public int maxStack = 10;
}
