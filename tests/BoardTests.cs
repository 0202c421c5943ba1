/*
 * Each test builds a scene named Board in code and places rooms copied from the prefab through
 * GameManager.TryPlaceRoom. It then checks placement, reach, range bounds, turn scoring and
 * removal. xUnit makes a new BoardTests for each test, so the constructor gives every test its own
 * board, GameManager and prefab.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The rules the board rests on, through GameManager, GridBoard2D and BaseRoom: an 8x8 board of
// 1-unit cells at the origin and rooms copied from the host's room prefab.
public class BoardTests
{
    GameManager _game;
    BaseRoom _prefab;

    public BoardTests()
    {
        Engine.Reset();
        Engine.RegisterScene("Board", () =>
        {
            new GameObject("Board", typeof(GridBoard2D));
            _game = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            _prefab = Scenes.Room<PumpRoom>(Engine.CreateAsset("Prefabs").transform, Vector3.zero);
        });
        SceneManager.LoadScene("Board");
        // In Unity, LoadScene finishes on the next frame, so this frame is what runs the builder
        // above and sets _game and _prefab.
        Engine.Frame();
    }

    // A room that supplies water and energy over its reach and needs 0..10 of everything.
    BaseRoom Room(int water = 0, int energy = 0, float reachX = 1, float reachY = 1, BaseRoom.InfluenceType type = BaseRoom.InfluenceType.Radius)
    {
        // The room is parked at (-5, -5), off the 8x8 board, so a refused placement shows as the
        // position staying put.
        BaseRoom room = Object.Instantiate(_prefab, new Vector3(-5f, -5f, 0f), Quaternion.identity, null);
        (room._Vwater, room._Venergy, room._Vpeople, room._Vworks) = (water, energy, 0, 0);
        // With every need range at 0..10, a room with no supply starts in range; tests narrow one
        // range to push a room out.
        room._water = room._energy = room._people = room._works = new Vector2(0, 10);
        room._influence = new Vector2(reachX, reachY);
        room.influenceType = type;
        return room;
    }

    // A frame first, so the room has started.
    bool Place(BaseRoom room, int x, int y)
    {
        Engine.Frame();
        return _game.TryPlaceRoom(room, new Vector2Int(x, y));
    }

    [Fact]
    public void PlacementIsRefusedOffTheBoardAndOnATakenCell()
    {
        BaseRoom room = Room();
        Assert.False(Place(room, -1, 0));
        Assert.False(Place(room, 8, 0));
        Assert.False(Place(room, 0, 8));
        Assert.Equal(new Vector3(-5f, -5f, 0f), room.transform.position);

        Assert.True(Place(room, 7, 0));
        // Cell (7, 0) is centred at (7.5, 0.5), the cell index plus half a unit.
        Assert.Equal(new Vector3(7.5f, 0.5f, 0f), room.transform.position);
        Assert.False(Place(Room(), 7, 0));
    }

    [Fact]
    public void CrestReachesItsRowAndColumnAndRadiusItsSquare()
    {
        // Reach 2.7 x 1.5 counts as 2 x 1.
        BaseRoom crest = Room(water: 1, reachX: 2.7f, reachY: 1.5f, type: BaseRoom.InfluenceType.Crest);
        Assert.True(Place(crest, 1, 1));
        Assert.True(Place(Room(energy: 1, reachX: 2.7f, reachY: 1.5f), 5, 5));
        BaseRoom row = Room(), rowTooFar = Room(), column = Room(), columnTooFar = Room(), diagonal = Room();
        BaseRoom square = Room(), squareTooFar = Room();
        foreach ((BaseRoom room, int x, int y) in new[] { (row, 3, 1), (rowTooFar, 4, 1), (column, 1, 2), (columnTooFar, 1, 3),
                     (diagonal, 2, 2), (square, 7, 6), (squareTooFar, 5, 7) })
            Assert.True(Place(room, x, y));

        // The crest at (1, 1) reaches 2 along its row and 1 along its column. (3, 1) is 2 away and
        // gets 1, (4, 1) is 3 away and gets 0, (1, 2) is 1 up and gets 1, and (1, 3) is 2 up and
        // gets 0. Diagonal (2, 2) is on neither line and gets 0, and the crest does not supply
        // itself.
        Assert.Equal(new[] { 0, 1, 0, 1, 0, 0 }, new[] { crest._Сwater, row._Сwater, rowTooFar._Сwater, column._Сwater, columnTooFar._Сwater, diagonal._Сwater });
        // The radius room at (5, 5) covers 2 across and 1 up: (7, 6) is inside, while (5, 7), 2
        // up, is outside.
        Assert.Equal(new[] { 1, 0 }, new[] { square._Сenergy, squareTooFar._Сenergy });
    }

    [Fact]
    public void SupplyOnARangeBoundIsInRangeAndOnePastItIsOut()
    {
        BaseRoom target = Room();
        target._water = new Vector2(2, 5);
        Place(target, 3, 3);

        // Supplies 1, 2, 5 and 6 against the range 2..5.
        foreach ((int water, int x, int y, string text, bool outOfRange) in new[] {
                     (1, 2, 3, "<color=red>1</color> (2-5)", true), (1, 4, 3, "<color=green>2</color> (2-5)", false),
                     (3, 3, 2, "<color=green>5</color> (2-5)", false), (1, 3, 4, "<color=red>6</color> (2-5)", true) })
        {
            // Supply adds up over neighbours within reach 1: 1, then 2, then 2 + 3 = 5, then 6.
            // Only the totals outside 2..5 turn red and set StateDestroy.
            Place(Room(water: water), x, y);
            Assert.Equal(text, target._waterT.text);
            Assert.Equal(outOfRange, target.StateDestroy);
        }
    }

    [Fact]
    public void ATurnScoresEachPlacedRoomAndAStartRoomPlacementIsNoTurn()
    {
        BaseRoom start = Room(), inRange = Room(), outOfRange = Room();
        outOfRange._water = new Vector2(1, 1);
        foreach (BaseRoom room in new[] { start, inRange, outOfRange })
            Scenes.Set(room, "_scoreInMotion", 7, "_scoreInDestroy", -3);

        // The start cell is set before placing, so the room at (0, 0) counts as the start room and
        // scores nothing.
        _game.SetStartRoom(new Vector2Int(0, 0));
        Place(start, 0, 0);
        Assert.Equal(0, _game.Score);
        Place(inRange, 4, 4);
        Assert.Equal(7 + 7, _game.Score);
        Place(outOfRange, 7, 7);
        // At (7, 7) no room reaches outOfRange, so its water of 0 misses 1..1. It adds -3 while
        // start and inRange add 7 each.
        Assert.Equal(14 + 7 + 7 - 3, _game.Score);
    }

    [Fact]
    public void ARoomOutOfRangeIsRemovedAfterItsCountdownAndItsCellFreed()
    {
        BaseRoom room = Room();
        room._water = new Vector2(1, 1);
        Scenes.Set(room, "_timeToDestroy", 2f);
        Place(room, 2, 2);

        // The room is out of range from placement and still exists after 105 frames of its 2 s
        // countdown.
        for (int frame = 0; frame < 105; frame++) Engine.Frame();
        // Unity's overloaded == makes a destroyed object compare equal to null, which these
        // asserts rely on.
        Assert.True(room != null);
        for (int frame = 0; frame < 25; frame++) Engine.Frame();
        Assert.True(room == null);
        // Removal frees the cell, so a new room can take (2, 2).
        Assert.True(Place(Room(), 2, 2));
    }
}
