using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Holds the placed rooms by cell: supplies each room from the rooms whose influence reaches it,
/// runs a turn on each player placement and removes rooms whose countdown ended.
/// </summary>
[DisallowMultipleComponent]
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    [Header("Info panel")]
    [SerializeField] public GameObject _image;
    [SerializeField] public TMP_Text _waterT;
    [SerializeField] public TMP_Text _energyT;
    [SerializeField] public TMP_Text _peopleT;
    [SerializeField] public TMP_Text _worksT;
    [SerializeField] public TMP_Text _name;
    [SerializeField] public TMP_Text _descriptoin;

    [Header("Refs")]
    [SerializeField] private GridBoard2D _grid;

    public int Score { get; set; }

    private readonly Dictionary<Vector2Int, BaseRoom> _rooms = new Dictionary<Vector2Int, BaseRoom>();
    // Cells whose next placement is a room that comes with the scene, not a player's turn.
    private readonly HashSet<Vector2Int> _startCells = new HashSet<Vector2Int>();

    private void Awake()
    {
        Instance = this;
        if (_grid == null) _grid = FindFirstObjectByType<GridBoard2D>();
    }

    public void SetStartRoom(Vector2Int cell)
    {
        _startCells.Add(cell);
    }

    /// <summary>
    /// False, room untouched, off the board or on a taken cell. Else the room moves to the cell's
    /// centre and, unless it is a start room, every placed room takes its turn.
    /// </summary>
    public bool TryPlaceRoom(BaseRoom room, Vector2Int cell)
    {
        if (!_grid.IsInside(cell) || _rooms.ContainsKey(cell)) return false;

        room.transform.position = _grid.CellToWorld(cell);
        _rooms[cell] = room;
        Evaluate();

        if (_startCells.Remove(cell)) return true;
        foreach (BaseRoom placed in new List<BaseRoom>(_rooms.Values))
        {
            placed.Motion();
        }
        return true;
    }

    // The countdown ended: the cell is freed and the rooms left are supplied again.
    public void SetDestroy(GameObject roomObject)
    {
        foreach (KeyValuePair<Vector2Int, BaseRoom> pair in _rooms)
        {
            if (pair.Value.gameObject != roomObject) continue;
            _rooms.Remove(pair.Key);
            break;
        }
        Destroy(roomObject);
        Evaluate();
    }

    private void Evaluate()
    {
        foreach (KeyValuePair<Vector2Int, BaseRoom> pair in _rooms)
        {
            BaseRoom room = pair.Value;
            room._Сwater = room._Сenergy = room._Сpeople = room._Сworks = 0;
            foreach (KeyValuePair<Vector2Int, BaseRoom> other in _rooms)
            {
                if (other.Value == room || !Reaches(other.Value, other.Key, pair.Key)) continue;
                room._Сwater += other.Value._Vwater;
                room._Сenergy += other.Value._Venergy;
                room._Сpeople += other.Value._Vpeople;
                room._Сworks += other.Value._Vworks;
            }
            room.TextUpdate();
            room.StateDestroy = !InRange(room._Сwater, room._water) || !InRange(room._Сenergy, room._energy)
                || !InRange(room._Сpeople, room._people) || !InRange(room._Сworks, room._works);
        }
    }

    private static bool InRange(int value, Vector2 range)
    {
        return value >= range.x && value <= range.y;
    }

    // Crest: the same row within x or the same column within y. Radius: within x columns and y rows.
    private static bool Reaches(BaseRoom source, Vector2Int from, Vector2Int cell)
    {
        int dx = System.Math.Abs(cell.x - from.x);
        int dy = System.Math.Abs(cell.y - from.y);
        int x = (int)source._influence.x;
        int y = (int)source._influence.y;
        if (source.influenceType == BaseRoom.InfluenceType.Crest)
        {
            return (dy == 0 && dx <= x) || (dx == 0 && dy <= y);
        }
        return dx <= x && dy <= y;
    }
}
