using UnityEngine;

/// <summary>
/// Marks a room spawned from a UI card; GridDragController2D does not read it, so its fields have
/// no effect there.
/// </summary>
public sealed class RoomSpawnMeta : MonoBehaviour
{
    public GameObject uiCard;
    public bool destroyOnFailedDrop = true;
}
