/*
 * At Start, each inspector-listed room's grid cell, taken from its world position, is first
 * registered as a start room, and then the room is placed in that cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneRoomsSync : MonoBehaviour
{
    [SerializeField] List<BaseRoom> _rooms;

    private void Start()
    {
        GridBoard2D grid = FindFirstObjectByType<GridBoard2D>();
        GameManager gameManager = GameManager.Instance;

        foreach (var room in _rooms)
        {                        
            Vector2Int cell = grid.WorldToCell(room.transform.position);
            gameManager.SetStartRoom(cell);
            gameManager.TryPlaceRoom(room, cell);
        }
    }
}
