using UnityEngine;
using Xunit;

public class MainGameTests : GameTest {
	[Fact]
	public void WinningANormalLevelShowsTheSummaryAndUnlocksTheNextLevel() {
		Play("Nile Delta", 1);
		Commands.Swipe(4, 3, "up");
		EngineLoop.RunSeconds(4);

		Assert.Equal(MainGameScreen.UIGameState.GameOver, MainGameScreen.gameState);
		Assert.True(MainGameScreen.Instance.gameSummary.isRunning());
		Assert.False(LevelManager.getLevelInfo("Nile Delta", 1).isLocked);
		PlayerPrefs.Reload();
		Assert.Contains("Nile Delta_1;False", PlayerPrefs.GetString("_profile0_levelInfo"));
		AssertNoErrors();
	}
}
