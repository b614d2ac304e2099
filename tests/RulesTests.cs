/*
 * Checks level parsing and per-profile achievement storage by calling the model classes directly,
 * with no scene loaded. Each test starts from GameTest's fresh data folder and reset statics, so
 * the achievements start locked and no rows are stored.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on that no scene test reaches: level files read, and achievements kept per profile.</summary>
public class RulesTests : GameTest {
	// No three in a row.
	static readonly string[] board = {
		"13131313", "24242424", "31313131", "42424242", "13141313", "24242424", "31313131", "42424242" };

	[Fact]
	public void ALevelFileIsReadWithItsModePowersTilesAndGems() {
		Level level = Level.parse(Resources.Load<TextAsset>("Levels/LagunaVeneta/level1"));
		Assert.Equal(GameModes.Normal, level.gameMode);
		Assert.Equal(new[] { PowerType.Rotate2, PowerType.SlideRow, PowerType.SlideColumn }, level.fixedPowers);
		Assert.Equal(0, level.amountChoosablePowers);
		Assert.Equal(3, level.powerParamInitialGemsNeeded);
		Assert.Equal("", level.tiles[0]);
		Assert.Equal("tileDim", level.tiles[1]);
		Assert.Equal("gem3", level.gems[0]);
		// The index 3 + 4 * 8 = 35 addresses the flat gem list by rows of eight, which is row 4,
		// column 3.
		Assert.Equal("gem7", level.gems[3 + 4 * 8]);
	}

	[Fact]
	public void ALevelWithoutPropertiesFallsBackToItsDefaults() {
		// Every property is invalid here: an unknown mode, an unknown power name and one gem type.
		// The assertions show each one falling back to its default or being dropped.
		Level level = Level.parse(TestLevels.Json(board, TestLevels.AllCleared, new { gameMode = "nonsense", forbiddenPowers = "hammer, nothing", amountOfGemTypes = 1 }));
		Assert.Equal(GameModes.Normal, level.gameMode);
		Assert.Equal(new[] { PowerType.Hammer }, level.forbiddenPowers);
		Assert.Equal(4, level.amountOfGemTypes);
		Assert.Equal(4, level.amountChoosablePowers);
		Assert.Equal(new[] { 300, 180, 90 }, new[] { level.star1, level.star2, level.star3 });
		Assert.Equal(1, level.maximumNumberOfKeys);
	}

		[Fact]
	public void AnUnlockedAchievementIsStoredAndComesBackForItsProfileOnly() {
		UseSettings();
		AchievementSystem.loadCodeStaticAchievements();
		AchievementSystem.unlock(ProviderIds.TripleMatch);
		Assert.True(AchievementSystem.get(ProviderIds.TripleMatch).isUnlocked);
		// The map's start loads the profile's stored states after a game.
		AchievementSystem.loadStateFromProvider();

		// Slot 1 has no stored row for TripleMatch, so after the switch it reads as locked.
		Profiles.setActiveSlot(1);
		Assert.False(AchievementSystem.get(ProviderIds.TripleMatch).isUnlocked);
		Profiles.setActiveSlot(0);
		Assert.True(AchievementSystem.get(ProviderIds.TripleMatch).isUnlocked);
	}

	[Fact]
	public void AStoredRowOfAnUnknownAchievementFailsTheLoadAndKeepsTheRegisteredOnes() {
		SimpleDB database = new PlayerPrefsSimpleDBImpl();
		database.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
		DBTable table = database.getTable("achievements");
		// The id is not a registered achievement, so the load throws and TripleMatch keeps its
		// locked state.
		table.addRow(new[] { "achievement.gone", "Unlocked", "Standard", "1", "1" });
		database.updateTable(table);
		Assert.Throws<System.ApplicationException>(() => AchievementSystem.loadStateFromProvider());
		Assert.False(AchievementSystem.get(ProviderIds.TripleMatch).isUnlocked);
	}

	/// <summary>
	/// Hands the same GamePlayProperties asset to both managers.
	/// </summary>
	static void UseSettings() {
		GamePlayProperties props = SceneKit.Settings<GamePlayProperties>("GamePlayProperties");
		LevelManager.setGamePlayProperties(props);
		PowerManager.setGamePlayProperties(props);
	}
}
