using UnityEngine;

/// <summary>
/// A board of _width by _height cells; cell (0,0)'s lower-left corner is at this transform's
/// position.
/// </summary>
[DisallowMultipleComponent]
public class GridBoard2D : MonoBehaviour
{
    [Header("Size")]
    [SerializeField] private int _width = 8;
    [SerializeField] private int _height = 8;
    [SerializeField] private float _cellSize = 1f;

    public Vector2Int WorldToCell(Vector2 world)
    {
        Vector2 local = (world - (Vector2)transform.position) / _cellSize;
        return new Vector2Int(Mathf.FloorToInt(local.x), Mathf.FloorToInt(local.y));
    }

    public Vector3 CellToWorld(Vector2Int cell)
    {
        return transform.position + new Vector3((cell.x + 0.5f) * _cellSize, (cell.y + 0.5f) * _cellSize, 0f);
    }

    public bool IsInside(Vector2Int cell)
    {
        return cell.x >= 0 && cell.y >= 0 && cell.x < _width && cell.y < _height;
    }
}
