using UnityEngine;
using UnityEngine.EventSystems;

// Canvas UI element reads mouse down, spawns a real world room,
// then delegates following/dragging to GridDragController2D.
public sealed class UIRoomSpawnAndDrag : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private BaseRoom _roomPrefab;
    [SerializeField] private Transform _worldParent;
    [SerializeField] private GridDragController2D _dragController;
    [SerializeField] private Camera _camera;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_roomPrefab == null) return;
        if (_camera == null) _camera = Camera.main;
        if (_dragController == null) _dragController = FindFirstObjectByType<GridDragController2D>();
        if (_dragController == null || _camera == null) return;

        // Hide UI card while dragging.
        gameObject.SetActive(false);

        Vector2 screenPos = eventData.position;
        Vector3 world = _camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
        Vector3 spawnPos = new Vector3(world.x, world.y, 0f);

        BaseRoom spawned = Instantiate(_roomPrefab, spawnPos, Quaternion.identity, _worldParent);
        RoomSpawnMeta meta = spawned.gameObject.AddComponent<RoomSpawnMeta>();
        // On a failed drop the controller shows the card again and destroys the room.
        meta.destroyOnFailedDrop = true;
        meta.uiCard = gameObject;

        _dragController.BeginDragFromUI(spawned);
    }
}
