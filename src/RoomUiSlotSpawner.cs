using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 1) На панели “разместите” ты создаёшь 4 пустых места (слота).
// 2) На старте скрипт создаёт по одной копии помещения (UI-иконке) в каждый слот.
// 3) При клике на иконку она исчезает и взамен спавнится такое же помещение.
[DisallowMultipleComponent]
public sealed class RoomUiSlotSpawner : MonoBehaviour
{
    [Header("Slots (4 empty places in panel)")]
    [SerializeField] private RectTransform[] _slots = new RectTransform[4];

    [Header("UI icon prefabs (4 types, can repeat)")]
    [SerializeField] private List<GameObject> _iconPrefabs = new List<GameObject>();

    [Header("Options")]
    [SerializeField] private bool _spawnOnStart = true;

    // Текущий UI элемент в слоте
    private readonly Dictionary<int, GameObject> _current = new Dictionary<int, GameObject>();

    private void Start()
    {
        if (_spawnOnStart)
        {
            SpawnAll();
        }
    }

    [ContextMenu("Spawn All")]
    public void SpawnAll()
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            SpawnIntoSlot(i, destroyOld: true);
        }
    }

    // Вызывается из RoomUiCard, когда игрок начал тянуть эту иконку.
    public void OnPicked(int slotIndex)
    {
        // Does nothing for an empty or already destroyed slot.
        if (_current.TryGetValue(slotIndex, out GameObject go) && go != null)
        {
            SetUiHidden(go, true);
        }
    }

    // Вызывается из GridDragController2D после OnRelease.
    public void OnDropResult(int slotIndex, bool success)
    {
        if (success)
        {
            // Создаём (спавним) новую испоьзуемую комнату/помещение на полке
            SpawnIntoSlot(slotIndex, destroyOld: true);
        }
        else
        {
            // Возвращаем иконку на место
            if (_current.TryGetValue(slotIndex, out GameObject go) && go != null)
            {
                SetUiHidden(go, false);
            }
        }
    }

    private void SpawnIntoSlot(int slotIndex, bool destroyOld)
    {
        if (slotIndex < 0 || slotIndex >= _slots.Length) return;
        if (_slots[slotIndex] == null) return;
        // An empty prefab list leaves the slot empty and its old icon untouched.
        if (_iconPrefabs == null || _iconPrefabs.Count == 0) return;

        if (destroyOld && _current.TryGetValue(slotIndex, out GameObject old) && old != null)
        {
            // Destroy is deferred to end of frame, so the old icon briefly coexists with the new
            // one.
            Destroy(old);
        }

        GameObject prefab = _iconPrefabs[Random.Range(0, _iconPrefabs.Count)]; // Берём именно новую комнату/помещение
        if (prefab == null) return;

        // false keeps the prefab's local transform; the values below then centre it in the slot.
        GameObject go = Instantiate(prefab, _slots[slotIndex], false);

        RectTransform rt = go.GetComponent<RectTransform>();
        if (rt == null)
        {
            Debug.LogError($"UI icon prefab '{prefab.name}' не UI (нет RectTransform). В _iconPrefabs должен быть UI-префаб.", prefab);
            Destroy(go);
            return;
        }

        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = Vector2.zero;
        rt.localRotation = Quaternion.identity;
        rt.localScale = Vector3.one;

        // Resets any CanvasGroup state the prefab carried so the new icon is visible and
        // clickable.
        SetUiHidden(go, false);

        // Пробиваем клик: каждый префаб должен повесить RoomUiCard
        RoomUiCard card = go.GetComponent<RoomUiCard>();
        // An icon without RoomUiCard still appears but does nothing when clicked.
        if (card != null)
        {
            card.Bind(this, slotIndex);
        }

        _current[slotIndex] = go;
    }

    private static void SetUiHidden(GameObject go, bool hidden)
    {
        if (go == null) return;
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        // Adds a CanvasGroup on first use so hiding works on any icon prefab.
        if (cg == null) cg = go.AddComponent<CanvasGroup>();

        cg.alpha = hidden ? 0f : 1f;
        // Hidden icons stop blocking raycasts, so IsPointerOverUI and clicks pass through an empty
        // slot.
        cg.blocksRaycasts = !hidden;
        cg.interactable = !hidden;
    }
}
