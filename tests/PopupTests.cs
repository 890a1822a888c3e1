/*
 * Walks one new game through each popup kind. A single message goes away on OK. A two-message
 * sequence moves to its second text on the first OK and sends one more AppStart record only after
 * the last OK. A one-message sequence has a CloseGame button that quits the player.
 */
using UnityEngine;
using Xunit;

/// <summary>Popups (job 16): a message, a sequence that ends the start-up, and the close-game button.</summary>
public class PopupTests
{
    [Fact]
    public void AMessageClosesASequenceEndsTheStartUpAndCloseGameQuits()
    {
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        Utils.ShowPopupOkWindow("Hello");
        Assert.Contains("PopupOkWindow(Clone)/Text: \"Hello\"", player.ReadScreen());
        player.Click("PopupOkWindow(Clone)/OK");
        Assert.Null(EngineLoop.FindPath("PopupOkWindow(Clone)"));

        Utils.ShowPopupOkCancelWindow(new[] { "One", "Two" });
        Assert.Contains("PopupOkCancelWindow(Clone)/Text: \"One\"", player.ReadScreen());
        player.Click("PopupOkCancelWindow(Clone)/OK");
        Assert.Contains("PopupOkCancelWindow(Clone)/Text: \"Two\"", player.ReadScreen());
        // There is still only the one AppStart record from launch while a message of the sequence
        // remains.
        Assert.Single(MainMenuTests.Sent(player, "AppStart"));
        player.Click("PopupOkCancelWindow(Clone)/OK");
        Assert.Null(EngineLoop.FindPath("PopupOkCancelWindow(Clone)"));
        Assert.Equal(2, MainMenuTests.Sent(player, "AppStart").Length);

        Utils.ShowPopupOkCancelWindow(new[] { "Bye" });
        player.Click("PopupOkCancelWindow(Clone)/CloseGame");
        Assert.True(player.HasQuit);
    }
}
