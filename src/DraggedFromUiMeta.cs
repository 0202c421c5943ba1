using UnityEngine;

// Метаданные комнаты, созданной из UI-слота
public sealed class DraggedFromUiMeta : MonoBehaviour
{
    public RoomUiSlotSpawner spawner;
    /// <summary>
    /// Index into the spawner's slot array, echoed back in OnDropResult.
    /// </summary>
    public int slotIndex;
}
