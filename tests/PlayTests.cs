/*
 * Each test launches the game scene through Launch.Game and plays it with pointer commands: point
 * moves the pointer, press takes what is under it, release drops it, and wait lets the drag and
 * effects run. The asserts then read world positions, CanvasGroup alpha, active objects, texts and
 * the count of rooms made from cards. Board cells are pointed at with Launch.Cell and compared
 * with Scenes.Cell.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;
using static Launch;

// GaldeniaScene through the pointer: card icons at (172 + 160 i, 60) px, the spawn card at
// (1180, 300), the shelf's pump at (172, 468) and its generator at (172, 108), partly under card 0.
public class PlayTests
{
    /// <summary>
    /// Cell x = 7 is centred at 388 + 72·7 = 892 px and ends at 928 px, so x = 1000 lies right of
    /// the board.
    /// </summary>
    const string OffBoard = "point 1000 400";

    static GameObject Icon(int slot) => HostSession.Find("Canvas/Cards/Slot" + slot).transform.Cast<Transform>().Single().gameObject;

    /// <summary>
    /// Instantiate names copies with "(Clone)", so this counts rooms made from cards and not the
    /// start or shelf rooms already in the scene.
    /// </summary>
    static int SpawnedRooms => Object.FindObjectsByType<BaseRoom>(FindObjectsSortMode.None).Count(room => room.name.EndsWith("(Clone)"));

    [Fact]
    public void FailedCardDropShowsTheIconAgainAndRemovesTheRoom()
    {
        HostSession host = Game();
        Assert.All(Enumerable.Range(0, 4), slot => Assert.NotNull(Icon(slot).GetComponent<RoomUiCard>()));
        GameObject icon = Icon(0);
        host.Do("point 172 60", "press");
        Assert.Equal(0f, icon.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, SpawnedRooms);

        host.Do(OffBoard, "wait 0.3", "release", "wait 0.1");
        Assert.Equal(1f, icon.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0, SpawnedRooms);
    }

    [Fact]
    public void CardRoomDroppedOnACellSitsOnItsCentreScoresAndBringsANewIcon()
    {
        HostSession host = Game();
        GameObject icon = Icon(1);
        // Icon 1 sits at 172 + 160 = 332 px, and Cell(5, 1) points at (748, 252) px.
        host.Do("point 332 60", "press", Cell(5, 1), "wait 0.3", "release", "wait 0.1");
        BaseRoom room = Object.FindObjectsByType<BaseRoom>(FindObjectsSortMode.None).Single(r => r.name.EndsWith("(Clone)"));
        Assert.Equal(Scenes.Cell(5, 1), room.transform.position);
        Assert.NotEqual(0, GameManager.Instance.Score);
        // The used icon is destroyed, which Unity's == reports as null, and slot 1 gets a new,
        // fully visible icon.
        Assert.True(icon == null);
        Assert.Equal(1f, Icon(1).GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void SpawnCardComesBackAfterAFailedDropAndStaysHiddenOncePlaced()
    {
        HostSession host = Game("point 1180 300", "press");
        Assert.False(Active("Canvas/SpawnCard"));
        Assert.Equal(1, SpawnedRooms);
        host.Do(OffBoard, "wait 0.3", "release", "wait 0.1");
        Assert.True(Active("Canvas/SpawnCard"));
        Assert.Equal(0, SpawnedRooms);

        host.Do("point 1180 300", "press", Cell(6, 2), "wait 0.3", "release", "wait 0.1");
        Assert.False(Active("Canvas/SpawnCard"));
        Assert.Equal(Scenes.Cell(6, 2), HostSession.Find("ProductionRoom(Clone)").transform.position);
    }

    [Fact]
    public void WorldShelfRoomGoesBackOffTheBoardIsPlacedOnItAndIsNotPickedAgain()
    {
        HostSession host = Game("point 172 468", "press", OffBoard, "wait 0.3", "release", "wait 0.1");
        Transform pump = HostSession.Find("Shelf/PumpRoom").transform;
        Assert.Equal(new Vector3(-6.5f, 1.5f, 0f), pump.position);

        host.Do("point 172 468", "press", Cell(5, 4), "wait 0.3", "release", "wait 0.1");
        Assert.Equal(Scenes.Cell(5, 4), pump.position);
        // The pointer is still on Cell(5, 4) from the last release, so this press is over the
        // placed pump, and the pump does not move.
        host.Do("press", Cell(6, 4), "wait 0.3", "release", "wait 0.1");
        Assert.Equal(Scenes.Cell(5, 4), pump.position);

        // Over card 0 the press takes the card, not the generator under it.
        host.Do("point 172 90", "press", Cell(7, 5), "wait 0.3");
        // The generator staying at its shelf place, while one copy exists, shows which object the
        // press took.
        Assert.Equal(new Vector3(-6.5f, -3.5f, 0f), HostSession.Find("Shelf/GeneratorRoom").transform.position);
        Assert.Equal(1, SpawnedRooms);
    }

    [Fact]
    public void HeldRoomStaysJustInFrontOfTheBoard()
    {
        Game("point 172 468", "press", "wait 5");
        Assert.Equal(-0.1f, HostSession.Find("Shelf/PumpRoom").transform.position.z, 0.001f);
    }

    [Fact]
    public void StartRoomsSitOnTheirCellsAndSupplyEachOther()
    {
        Game();
        Assert.Equal(Scenes.Cell(1, 3), HostSession.Find("StartRooms/PumpRoom").transform.position);
        Assert.Equal(Scenes.Cell(2, 3), HostSession.Find("StartRooms/ManRoom").transform.position);
        // Side by side, the two start rooms give the pump a people total of 2, inside its 1..4
        // range.
        Assert.Equal("<color=green>2</color> (1-4)", Get<TMP_Text>("StartRooms/PumpRoom/People").text);
    }

    [Fact]
    public void RoomOutOfRangeCountsDownAndIsDestroyed()
    {
        // The press at (172, 130) takes the shelf generator clear of card 0, and the cell (7, 0)
        // it is dropped on leaves it out of range.
        HostSession host = Game("point 172 130", "press", Cell(7, 0), "wait 0.3", "release", "wait 1");
        GameObject generator = HostSession.Find("Shelf/GeneratorRoom");
        Assert.True(Active("Shelf/GeneratorRoom/DestroyEffect"));
        Assert.Equal("19", Get<TMP_Text>("Shelf/GeneratorRoom/Timer").text);
        host.Execute("wait 19.5");
        Assert.True(generator == null);
    }

    [Fact]
    public void InfoPanelShowsARoomAndACard()
    {
        HostSession host = Game("call StartRooms/PumpRoom OpenInfo true");
        Assert.Equal("Pump:", Get<TMP_Text>("Canvas/InfoPanel/Name").text);
        Assert.Equal("<color=green>2</color> (1-4)", Get<TMP_Text>("Canvas/InfoPanel/People").text);
        host.Execute("call StartRooms/PumpRoom OpenInfo false");
        Assert.False(Active("Canvas/InfoPanel"));

        GameObject icon = Icon(0);
        var room = (BaseRoom)typeof(RoomUiCard).GetField("_roomPrefab", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(icon.GetComponent<RoomUiCard>());
        host.Execute($"call Canvas/Cards/Slot0/{icon.name} Enter true");
        Assert.Equal(room._name + ":", Get<TMP_Text>("Canvas/InfoPanel/Name").text);
        // For a card, the panel shows the prefab's bare need range, without the supply and colour
        // that a placed room shows.
        Assert.Equal($"{room._water.x}-{room._water.y}", Get<TMP_Text>("Canvas/InfoPanel/Water").text);
    }

    [Fact]
    public void ScorePopUpShowsTheScoreRisesBackAndFades()
    {
        HostSession host = Game("point 172 130", "press", Cell(7, 0), "wait 0.3", "release");
        TMP_Text popup = Get<TMP_Text>("Shelf/GeneratorRoom/Score/ScoreText");
        TMP_Text startPopup = Get<TMP_Text>("StartRooms/PumpRoom/Score/ScoreText");
        // The generator, out of range, scores -5 in red, while the start pump scores +10 in green.
        Assert.Equal(("-5", Color.red), (popup.text, popup.color));
        Assert.Equal(("+10", Color.green), (startPopup.text, startPopup.color));
        // The popup starts 50 below its rest point and reaches 0 between 0.25 s and 0.65 s. It
        // then fades to alpha 0 by 0.95 s.
        Assert.Equal(-50f, popup.rectTransform.anchoredPosition.y);

        host.Execute("wait 0.25");
        Assert.InRange(popup.rectTransform.anchoredPosition.y, -49f, 10f);
        host.Execute("wait 0.4");
        Assert.Equal(0f, popup.rectTransform.anchoredPosition.y, 0.001f);
        Assert.InRange(popup.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        host.Execute("wait 0.3");
        Assert.Equal(0f, popup.GetComponent<CanvasGroup>().alpha);

        // A second score mid-rise still rests at 0 and fades only after its own rise.
        host.Do("call Shelf/GeneratorRoom/Score PlayScoreEffect", "wait 0.25", "call Shelf/GeneratorRoom/Score PlayScoreEffect", "wait 0.6");
        // This is 0.85 s after the first call and 0.6 s after the second, yet the popup rests at 0
        // and is only partly faded.
        Assert.Equal(0f, popup.rectTransform.anchoredPosition.y, 0.001f);
        Assert.InRange(popup.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
    }
}
