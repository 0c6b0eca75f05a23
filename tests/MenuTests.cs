using Example;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PlayButtonLoadsBaseAndTheStartRoomOnce()
    {
        World.Start();
        Player.Wait(6);
        Player.Tap(512, 173);
        Player.Wait(4);
        Assert.Equal(1, World.Count("Level \"Base\" placed"));
        Assert.Equal(1, World.Count("Level \"Attic\" placed"));
        Assert.Equal("Attic", RoomsHandler.CurrentRoomName());
        Assert.True(RoomsHandler.LoadedRooms.ContainsKey("Attic"));
    }
}
