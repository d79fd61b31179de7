/*
 * Checks the splash flow: the legal popup blocks loading until the toggle is set and Accept is
 * clicked, then BufferScene leads to Main, and the acceptance holds across a relaunch.
 */
using UnityEngine.SceneManagement;
using Xunit;

public class SplashTests
{
    [Fact]
    public void LegalAgreementMustBeAcceptedOnceBeforeTheGameLoads()
    {
        using var game = new GamePlay(toMenu: false);
        game.Do("wait 3");
        Assert.True(GamePlay.Active("LegalAgreementPopup"));
        Assert.Contains("Before calling permission", game.Output);
        // Accepting without the toggle leaves the splash in place.
        game.Do("click AcceptButton");
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);

        game.Do("click AgreeToggle", "click AcceptButton", "wait 0.1");
        Assert.Equal("BufferScene", SceneManager.GetActiveScene().name);
        game.Do("wait 2");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);

        using var again = game.Relaunch(toMenu: false);
        again.Do("wait 3");
        Assert.Equal("BufferScene", SceneManager.GetActiveScene().name);
    }
}
