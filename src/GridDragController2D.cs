/*
 * Lets the player drag room sprites from a shelf onto a grid board and drop them into a cell. A
 * drag starts in one of two ways: a press picks the topmost room under the pointer, or a UI
 * spawner hands over a freshly created room through BeginDragFromUI. While _dragged is set, Update
 * eases the room toward the pointer, and its sprite is drawn above the others. On release,
 * GameManager is asked to place the room in the cell under the pointer, any UI slot or card that
 * spawned it is told the result, and a failed room is destroyed, handed back or snapped home.
 * Every release and every refused press ends with ClearDragState, so each drag starts from empty
 * state.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class GridDragController2D : MonoBehaviour
{
    [Header("Input (New Input System)")]
    [SerializeField] private InputActionReference _pointerPosition;
    [SerializeField] private InputActionReference _pointerPress;

    [Header("Refs")]
    [SerializeField] private Camera _camera;
    [SerializeField] private GridBoard2D _grid;
    [SerializeField] private GameManager _gameManager;

    [Header("Shelf (draggable source)")]
    [SerializeField] private Transform _shelfRoot; // обычно Canvas (ShelfRoot)

    [Header("Audio")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _dragClip;
    [SerializeField] private AudioClip _dropClip;

    [Header("Drag feel")]
    [SerializeField] private float _followLerp = 30f;
    [SerializeField] private float _liftY = 0f;
    /// <summary>
    /// Added once to the z the room had when the drag began, so a held room stays this far in
    /// front.
    /// </summary>
    [SerializeField] private float _liftZ = -0.1f; // negative => closer to camera (in front)

    [Header("Shelf rules")]
    [SerializeField] private float _shelfTolerance = 0.01f;

    /// <summary>
    /// Non-null exactly while a drag is in progress. Update, OnPress and OnRelease all decide what
    /// to do from this field.
    /// </summary>
    private BaseRoom _dragged;
    private SpriteRenderer _draggedSr;
    /// <summary>
    /// Sorting order from before the drag, kept so RestoreDraggedSorting can undo the raise made by
    /// RaiseDraggedSorting.
    /// </summary>
    private int _draggedSrBaseOrder;
    /// <summary>
    /// Room position minus pointer position at grab time, so the room keeps its offset instead of
    /// jumping to centre on the pointer. Example: a room at (2,1) grabbed with the pointer at
    /// (2.5,1.5) gives an offset of (-0.5,-0.5).
    /// </summary>
    private Vector2 _grabOffset;
    private float _dragStartZ;
    /// <summary>
    /// Scratch value that TryGetValue fills in OnPress and OnRelease.
    /// </summary>
    private Vector3 _shelfPosCached;
    private PointerEventData _ped;
    private readonly System.Collections.Generic.List<BaseRoom> _rooms = new();
    /// <summary>
    /// Home position of each shelf room. It is filled once in Awake and then lazily on the first
    /// press of any room that was missing.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<BaseRoom, Vector3> _shelfPositions = new();
    /// <summary>
    /// Rooms that TryPlaceRoom accepted. OnPress refuses to pick these up again.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<BaseRoom> _placedRooms = new();
    /// <summary>
    /// Reused as the RaycastAll result buffer on every press.
    /// </summary>
    private readonly System.Collections.Generic.List<RaycastResult> _uiHits = new();

    private void Awake()
    {
        if (_camera == null) _camera = Camera.main;
        if (_gameManager == null) _gameManager = FindFirstObjectByType<GameManager>();
        if (_grid == null) _grid = FindFirstObjectByType<GridBoard2D>();
        if (_audioSource == null) _audioSource = GetComponent<AudioSource>();

        // Snapshot taken only once. Rooms that appear later get their home recorded on their first
        // press instead.
        RefreshShelfCache();
    }

    private void OnEnable()
    {
        if (_pointerPosition != null) _pointerPosition.action.Enable();
        if (_pointerPress != null) _pointerPress.action.Enable();

        // Only the press action is subscribed: started begins a drag and canceled ends it. The
        // position action is polled with ReadValue instead.
        if (_pointerPress != null)
        {
            _pointerPress.action.started += OnPress;
            _pointerPress.action.canceled += OnRelease;
        }
    }

    private void OnDisable()
    {
        if (_pointerPress != null)
        {
            _pointerPress.action.started -= OnPress;
            _pointerPress.action.canceled -= OnRelease;
        }

        if (_pointerPosition != null) _pointerPosition.action.Disable();
        if (_pointerPress != null) _pointerPress.action.Disable();
    }

    private void Update()
    {
        if (_dragged == null) return;

        Vector2 pointerWorld = GetPointerWorld();
        Vector2 target2 = pointerWorld + _grabOffset;

        Vector3 currentPos = _dragged.transform.position;
        // Z stays fixed at the start depth plus _liftZ for the whole drag, while x and y follow
        // the pointer plus the grab offset, with _liftY added to y.
        Vector3 target = new Vector3(target2.x, target2.y + _liftY, _dragStartZ + _liftZ);
        _dragged.transform.position = Vector3.Lerp(currentPos, target, Time.deltaTime * _followLerp);
    }

    public Vector2 GetPointerWorld()
    {
        if (_camera == null) _camera = Camera.main;
        // Without a position action the pointer reads as the world origin.
        if (_pointerPosition == null) return Vector2.zero;
        Vector2 screenPos = _pointerPosition.action.ReadValue<Vector2>();
        return ScreenToWorld(screenPos);
    }

    // Called by UIRoomSpawnAndDrag when the player clicks a UI element.
    public void BeginDragFromUI(BaseRoom room)
    {
        // Used for rooms spawned from UI. It skips the shelf, placed and tolerance checks that
        // OnPress applies.
        if (room == null) return;

        if (_camera == null) _camera = Camera.main;
        if (_grid == null) _grid = FindFirstObjectByType<GridBoard2D>();
        if (_gameManager == null) _gameManager = FindFirstObjectByType<GameManager>();

        _dragged = room;
        _draggedSr = room.GetComponent<SpriteRenderer>();
        _draggedSrBaseOrder = _draggedSr != null ? _draggedSr.sortingOrder : 0;
        Vector2 pointerWorld = GetPointerWorld();
        _grabOffset = (Vector2)room.transform.position - pointerWorld;
        _dragStartZ = room.transform.position.z;

        RaiseDraggedSorting();

        if (_audioSource != null && _dragClip != null)
            _audioSource.PlayOneShot(_dragClip);
    }

    private void OnPress(InputAction.CallbackContext ctx)
    {
        // A second press during a drag is ignored.
        if (_dragged != null) return;

        // UI has priority: if pointer is over Canvas UI, do not try to pick world rooms.
        if (IsPointerOverUI()) return;

        Vector2 pointerWorld = GetPointerWorld();
        // FindTopmostRoom also fills _draggedSr through its out parameter.
        _dragged = FindTopmostRoom(pointerWorld, out _draggedSr);
        if (_dragged == null) return;

        // Only allow dragging from shelf (the instance must still be inside ShelfRoot).
        if (_shelfRoot != null && !_dragged.transform.IsChildOf(_shelfRoot))
        {
            // The sorting order has not been raised yet at this point, so there is nothing to
            // restore before clearing.
            ClearDragState();
            return;
        }

        // Rooms already placed on the board shouldn't be dragged again.
        if (_placedRooms.Contains(_dragged))
        {
            ClearDragState();
            return;
        }

        // Additionally enforce "only when it is in its original shelf position".
        if (!_shelfPositions.TryGetValue(_dragged, out _shelfPosCached))
        {
            _shelfPosCached = _dragged.transform.position;
            _shelfPositions[_dragged] = _shelfPosCached;
        }

        float dist = Vector3.Distance(_dragged.transform.position, _shelfPosCached);
        // With a tolerance of 0.01, a room 0.02 away from its home is refused.
        if (dist > _shelfTolerance)
        {
            ClearDragState();
            return;
        }

        _draggedSrBaseOrder = _draggedSr != null ? _draggedSr.sortingOrder : 0;

        _grabOffset = (Vector2)_dragged.transform.position - pointerWorld;
        _dragStartZ = _dragged.transform.position.z;

        RaiseDraggedSorting();

        if (_audioSource != null && _dragClip != null)
            _audioSource.PlayOneShot(_dragClip);
    }

    private void OnRelease(InputAction.CallbackContext ctx)
    {
        if (_dragged == null) return;

        if (_grid == null) _grid = FindFirstObjectByType<GridBoard2D>();
        if (_gameManager == null) _gameManager = FindFirstObjectByType<GameManager>();

        DraggedFromUiMeta uiMeta = _dragged.GetComponent<DraggedFromUiMeta>();
        RoomSpawnMeta spawnMeta = _dragged.GetComponent<RoomSpawnMeta>();

        Vector2 pointerWorld = GetPointerWorld();
        // The target cell comes from the pointer, not the room, so the grab offset does not change
        // which cell is used.
        Vector2Int cell = _grid.WorldToCell(pointerWorld);

        // A missing GameManager counts as a failed placement.
        bool success = _gameManager != null && _gameManager.TryPlaceRoom(_dragged, cell);

        // The slot spawner gets the same success flag before the room may be destroyed below.
        if (uiMeta != null && uiMeta.spawner != null)
        {
            uiMeta.spawner.OnDropResult(uiMeta.slotIndex, success);
        }

        if (success)
        {
            _placedRooms.Add(_dragged);
        }
        else
        {
            // Dropped outside board (or invalid placement)
            if (uiMeta != null)
            {
                // Destroy is deferred to the end of the frame, so RestoreDraggedSorting below
                // still acts on a live renderer.
                Destroy(_dragged.gameObject);
            }
            else if (spawnMeta != null)
            {
                // A UIRoomSpawnAndDrag room: the card comes back, and the room goes unless told to stay.
                if (spawnMeta.uiCard != null) spawnMeta.uiCard.SetActive(true);
                if (spawnMeta.destroyOnFailedDrop) Destroy(_dragged.gameObject);
            }
            else if (_shelfPositions.TryGetValue(_dragged, out _shelfPosCached))
            {
                // The room jumps home at once, with no easing.
                _dragged.transform.position = _shelfPosCached;
            }
        }

        if (_audioSource != null && _dropClip != null)
            _audioSource.PlayOneShot(_dropClip);

        // Sorting is restored before ClearDragState drops the renderer reference.
        RestoreDraggedSorting();
        ClearDragState();
    }

    private bool IsPointerOverUI()
    {
        // With no EventSystem, the pointer is treated as not over UI.
        if (EventSystem.current == null) return false;
        Vector2 screenPos = _pointerPosition != null ? _pointerPosition.action.ReadValue<Vector2>() : Vector2.zero;

        _ped ??= new PointerEventData(EventSystem.current);
        _ped.position = screenPos;

        _uiHits.Clear();
        EventSystem.current.RaycastAll(_ped, _uiHits);
        // A hit from any raycaster counts, and any hit blocks world picking.
        return _uiHits.Count > 0;
    }

    private void RaiseDraggedSorting()
    {
        if (_draggedSr != null)
            _draggedSr.sortingOrder = _draggedSrBaseOrder + 1000;
    }

    private void RestoreDraggedSorting()
    {
        if (_draggedSr != null)
            _draggedSr.sortingOrder = _draggedSrBaseOrder;
    }

    private void ClearDragState()
    {
        _dragged = null;
        _draggedSr = null;
        _draggedSrBaseOrder = 0;
        _grabOffset = Vector2.zero;
        _shelfPosCached = Vector3.zero;
    }

    private void RefreshShelfCache()
    {
        _rooms.Clear();
        // FindObjectsByType with no inactive flag lists only active rooms.
        _rooms.AddRange(FindObjectsByType<BaseRoom>(FindObjectsSortMode.None));

        _shelfPositions.Clear();
        for (int i = 0; i < _rooms.Count; i++)
        {
            BaseRoom room = _rooms[i];
            if (room == null) continue;
            if (_shelfPositions.ContainsKey(room)) continue;
            // When a shelf root is set, only rooms under it get a home position.
            if (_shelfRoot != null && !room.transform.IsChildOf(_shelfRoot)) continue;
            _shelfPositions.Add(room, room.transform.position);
        }
    }

    /// <summary>
    /// Returns the highest sortingOrder among the rooms whose sprite bounds contain the pointer.
    /// Because the test is &gt;=, a tie goes to the later room in iteration order. With a shelf
    /// root the shelf hierarchy is searched fresh on each call, inactive rooms included. Without
    /// one, only the Awake snapshot in _rooms is searched.
    /// </summary>
    private BaseRoom FindTopmostRoom(Vector2 pointerWorld, out SpriteRenderer bestSr)
    {
        BaseRoom best = null;
        bestSr = null;
        int bestSortOrder = int.MinValue;

        // If shelf is defined: only search inside shelf.
        if (_shelfRoot != null)
        {
            BaseRoom[] shelfRooms = _shelfRoot.GetComponentsInChildren<BaseRoom>(true);
            for (int i = 0; i < shelfRooms.Length; i++)
            {
                BaseRoom room = shelfRooms[i];
                if (room == null) continue;
                SpriteRenderer sr = room.GetComponent<SpriteRenderer>();
                if (sr == null) continue;

                // NOTE: picking works in world/orthographic space (XY plane).
                Vector3 containsPoint = new Vector3(pointerWorld.x, pointerWorld.y, sr.bounds.center.z);
                if (!sr.bounds.Contains(containsPoint)) continue;

                int so = sr.sortingOrder;
                if (so >= bestSortOrder)
                {
                    bestSortOrder = so;
                    best = room;
                    bestSr = sr;
                }
            }
            return best;
        }

        // Fallback path with no shelf root, using the cached room list.
        for (int i = 0; i < _rooms.Count; i++)
        {
            BaseRoom room = _rooms[i];
            if (room == null) continue;
            SpriteRenderer sr = room.GetComponent<SpriteRenderer>();
            if (sr == null) continue;

            Vector3 containsPoint = new Vector3(pointerWorld.x, pointerWorld.y, sr.bounds.center.z);
            if (!sr.bounds.Contains(containsPoint)) continue;

            int so = sr.sortingOrder;
            if (so >= bestSortOrder)
            {
                bestSortOrder = so;
                best = room;
                bestSr = sr;
            }
        }

        return best;
    }

    private Vector2 ScreenToWorld(Vector2 screenPos)
    {
        if (_camera == null) _camera = Camera.main;
        // z назначаем как расстояние до игровой плоскости (z: 0)
        float planeZ = -_camera.transform.position.z;
        Vector3 world = _camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, planeZ));
        return new Vector2(world.x, world.y);
    }
}
