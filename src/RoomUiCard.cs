using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

// Вешается на UI-элемент ячейки (Panel_Place*) поверх(или внутри) Image.
// При клике создаёт BaseRoom в мире и передаёт управление драгом.
[DisallowMultipleComponent]
public sealed class RoomUiCard : MonoBehaviour, IPointerDownHandler
{
    [Header("World room prefab (BaseRoom)")]
    [SerializeField] private BaseRoom _roomPrefab;

    [Header("Optional world parent")]
    [SerializeField] private Transform _worldParent;

    private RoomUiSlotSpawner _spawner;
    private int _slotIndex;
    private bool _locked;

    /// <summary>
    /// Rebinding clears the lock so a fresh icon is clickable immediately.
    /// </summary>
    public void Bind(RoomUiSlotSpawner spawner, int slotIndex)
    {
        _spawner = spawner;
        _slotIndex = slotIndex;
        _locked = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The lock stays set if _spawner is null, leaving the card unclickable until Bind runs
        // again.
        if (_locked) return;
        _locked = true; // защита от повторных OnPointerDown за один frame

        if (_spawner == null) return;
        if (_roomPrefab == null)
        {
            Debug.LogError($"RoomUiCard: не назначен _roomPrefab на '{name}'", this);
            _spawner.OnDropResult(_slotIndex, success: false);
            _locked = false;
            return;
        }

        GridDragController2D controller = FindFirstObjectByType<GridDragController2D>();
        if (controller == null)
        {
            Debug.LogError("RoomUiCard: не найден GridDragController2D в сцене");
            _spawner.OnDropResult(_slotIndex, success: false);
            _locked = false;
            return;
        }

        // Скрываем ячейку пока игрок держит комнату
        _spawner.OnPicked(_slotIndex);

        Camera cam = Camera.main;
        Vector2 s = eventData.position;
        // z of 0 with a perspective camera returns the camera position; with an orthographic one
        // only x and y matter.
        Vector3 world = cam.ScreenToWorldPoint(new Vector3(s.x, s.y, 0f));
        world.z = 0f;

        BaseRoom room = Instantiate(_roomPrefab, world, Quaternion.identity, _worldParent);

        // Метаданные для возврата на полку при неудачном дропе
        DraggedFromUiMeta meta = room.gameObject.AddComponent<DraggedFromUiMeta>();
        meta.spawner = _spawner;
        meta.slotIndex = _slotIndex;

        // From here the controller owns the room; it is placed, or destroyed on failure.
        controller.BeginDragFromUI(room);

        StartCoroutine(UnlockNextFrame()); // снимаем блокировку через 1 frame
    }

    private IEnumerator UnlockNextFrame()
    {
        yield return null;
        _locked = false;
    }
}
