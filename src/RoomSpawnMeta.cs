using UnityEngine;

/// <summary>
/// Marks a room spawned from a UI card; on a failed drop GridDragController2D shows uiCard again
/// and destroys the room when destroyOnFailedDrop is set.
/// </summary>
public sealed class RoomSpawnMeta : MonoBehaviour
{
    public GameObject uiCard;
    public bool destroyOnFailedDrop = true;
}
