using Example;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PlayButtonLoadsBaseAndTheStartRoomOnce()
    {
        World.EnterGame();
        Assert.Equal(1, World.Count("Level \"Base\" placed"));
        Assert.Equal(1, World.Count("Level \"Attic\" placed"));
        Assert.Equal("Attic", RoomsHandler.CurrentRoomName());
        Assert.True(RoomsHandler.LoadedRooms.ContainsKey("Attic"));
    }
}
