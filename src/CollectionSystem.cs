using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/**
 * Collection System.
 *  Simply holds the (static) ordering information.
 *  You can use this to create/override ordering of the artifacts,
 *  maybe understand more about the underlying data structure,
 *  or remove/add achievements to make sure they are rendered in the right order.
 */
public class CollectionSystem
{


    /// <summary>
    /// Display order of the collection page; getListOfArtifacts emits cards in exactly this order,
    /// and any id with no matching mapping is dropped.
    /// </summary>
    public static readonly string[] sorting = new string[] {
		"artifact.niledelta.FIRSTARTIFACT",
		"artifact.niledelta.SECONDARTIFACT",
		"artifact.niledelta.THIRDARTIFACT",
		"achievement.triplematch",
		"artifact.niledelta.FOURTHARTIFACT",
		"artifact.niledelta.ARTIFACT10_12",
		"artifact.niledelta.ARTIFACT13_16",
		"achievement.lockbreaker",
		"artifact.niledelta.ARTIFACT17_20",
		"artifact.niledelta.ARTIFACT21_25",
		"achievement.mowthelawn",
		"artifact.lagunaveneta.ARTIFACT1_3",
		"artifact.lagunaveneta.ARTIFACT4_6",
		"achievement.44s",
		"artifact.lagunaveneta.ARTIFACT7_9",
		"artifact.lagunaveneta.ARTIFACT10_12",
		"artifact.lagunaveneta.ARTIFACT13_16",
		"achievement.55s",
		"artifact.lagunaveneta.ARTIFACT17_20",
		"artifact.lagunaveneta.ARTIFACT21_25",
		"achievement.frenziedmatch",
		"artifact.andalusia.ARTIFACT1_3",
		"artifact.andalusia.ARTIFACT4_6",
		"artifact.andalusia.ARTIFACT7_9",
		"achievement.lockbomb",
		"artifact.andalusia.ARTIFACT10_12",
		"artifact.andalusia.ARTIFACT13_16",
		"achievement.grenadapro",
		"artifact.andalusia.ARTIFACT17_20",
		"artifact.andalusia.ARTIFACT21_25",
		"achievement.alphabetmatching",
		"artifact.granada.ARTIFACT1_3",
		"artifact.granada.ARTIFACT4_6",
		"achievement.ilovethatcolor",
		"artifact.granada.ARTIFACT7_9",
		"artifact.granada.ARTIFACT10_12",
		"artifact.granada.ARTIFACT13_16",
		"achievement.cascadingmatches",
		"artifact.granada.ARTIFACT17_20",
		"artifact.granada.ARTIFACT21_25",
		"achievement.speedmatching",
		"artifact.venice.ARTIFACT1_3",
		"artifact.venice.ARTIFACT4_6",
		"achievement.expertlockbreaker",
		"artifact.venice.ARTIFACT7_9",
		"artifact.venice.ARTIFACT10_12",
		"achievement.rotationalexpert",
		"artifact.venice.ARTIFACT13_16",
		"artifact.venice.ARTIFACT17_20",
		"achievement.venetianspeedster",
		"artifact.venice.ARTIFACT21_25",
		"achievement.focusedfrenzy",
		"artifact.cairo.ARTIFACT1_3",
		"artifact.cairo.ARTIFACT4_6",
		"achievement.rgbeverywhere",
		"artifact.cairo.ARTIFACT7_9",
		"artifact.cairo.ARTIFACT10_12",
		"achievement.faststart",
		"artifact.cairo.ARTIFACT13_15",
		"artifact.cairo.ARTIFACT16_20",
		"achievement.legendarylockbreaker",
		"artifact.cairo.ARTIFACT21_25",
		"achievement.wizard"
	};

    /**
	 * Gets all Achievements and (specifically the next upcoming) Artifacts
	 * and returns a list of card ui elements, that contain
	 * every information that is needed for the respective abels.
	 */
    public static Card[] getListOfArtifacts(ArtifactMappings mappings)
    {
        // Ids containing "achievement" become achievement cards, all others artifact cards, so an
        // artifact id must never contain that word.
        List<Card> results = ListExtensions.map(ArrayExtensions.asList(sorting), (string id) =>
        {
            if (id.Contains("achievement"))
            {
                return getAchievementInfos(mappings, id);
            }
            else
            {
                return getLevelCardInfos(mappings, id);
            }
        });

        // Ids without a mapping yield null and are removed here, so the result can be shorter than
        // sorting.
        return ListExtensions.filter(results, (elem) =>
        {
            return elem != null;
        }).ToArray();
    }

    /**
	 * extracts all needed ui information for the achievement
	 * such as price, name and images
	 */
    static Card getAchievementInfos(ArtifactMappings mappings, string id)
    {

        Card result = new Card();
        // Only the first mapping with a matching id is used; duplicates are ignored.
        ArtifactMappings.AchievementMapping mapping = ArrayExtensions.first(mappings.achievements, (elem) => elem.id == id);
        if (mapping == null) return null;

        result.id = id;
        result.title = Localization.localize(mapping.title);
        result.description = Localization.localize(mapping.description);
        // Location is "Achievements.gold" or "Achievements.silver", depending on isGold.
        result.location = "Achievements." + (mapping.isGold ? "gold" : "silver");
        result.sprites = new Sprite[] { mapping.sprite };

        // When the achievement system knows the id, its name replaces the mapping title and its
        // lock state is used; otherwise the card stays locked.
        Achievement achievement = AchievementSystem.get(mapping.id);
        if (achievement != null)
        {
            result.isUnlocked = achievement.isUnlocked;
            result.title = Localization.localize(achievement.name);
            result.achievementDescription = Localization.localize(achievement.description);
        }
        else
        {
            result.isUnlocked = false;
        }

        return result;
    }

    /**
	 * extracts all needed ui information for the artifacts
	 * such as title, description
	 * number of pieces, amount of unlocked pieces, images, etc...
	 */
    static Card getLevelCardInfos(ArtifactMappings mappings, string id)
    {
        Card result = new Card();
        ArtifactMappings.ArtifactMapping mapping = ArrayExtensions.first(mappings.artifacts, (elem) => elem.id == id);
        if (mapping == null) return null;

        result.id = id;
        result.title = Localization.localize(mapping.title);
        result.description = Localization.localize(mapping.description);
        // Capitalises the first letter, e.g. "granada" becomes "Granada"; this location is also
        // the key passed to LevelManager.getLevelInfo below, and an empty unlockLocation would
        // throw here.
        result.location = (mapping.unlockLocation[0] + string.Empty).ToUpper() + mapping.unlockLocation.Substring(1);

        result.sprites = ListExtensions.map(
                ListExtensions.sort(
                ListExtensions.filter(ArrayExtensions.asList(mapping.pieces), (ArtifactMappings.ArtifactPiece piece) =>
        {
            // Level numbers look 1-based while getLevelInfo takes a 0-based index, hence the minus
            // one.
            LevelInfo levelInfo = LevelManager.getLevelInfo(result.location, piece.pieceUnlocksAtLevel - 1);
            // A piece counts as earned when it is always shown (-1) or its level has a recorded
            // time or at least one star.
            return piece.pieceUnlocksAtLevel == -1 || (levelInfo != null && (levelInfo.timeNeeded > 0 || levelInfo.numStars > 0));
        })
                , (ArtifactMappings.ArtifactPiece pieceA, ArtifactMappings.ArtifactPiece pieceB) =>
            {
                // Earned pieces are sorted by unlock level so the sprites come out in unlock
                // order.
                return pieceA.pieceUnlocksAtLevel.CompareTo(pieceB.pieceUnlocksAtLevel);
            }), (ArtifactMappings.ArtifactPiece piece) => piece.sprite).ToArray();



        // Lowest unlock level among pieces, ignoring -1; stays 9999 if every piece has -1.
        result.unlockStartLevelNum = ArrayExtensions.reduce(mapping.pieces, (int red, ArtifactMappings.ArtifactPiece piece) =>
        {
            return (piece.pieceUnlocksAtLevel < red && piece.pieceUnlocksAtLevel != -1) ? piece.pieceUnlocksAtLevel : red;
        }
        , 9999);


        result.totalNumPieces = mapping.pieces.Length - 1; // the first one is always shown separately as the "next reward". all pieces are sorted by the levelnum
        // One earned sprite is subtracted, matching the separately shown first piece; with 4
        // pieces and 3 earned this gives totalNumPieces 3 and unlockedPieces 2.
        result.unlockedPieces = result.sprites.Length - 1;
        // Unlocked only once at least one piece beyond the first has been earned.
        result.isUnlocked = result.sprites.Length > 1;
        return result;
    }


    /**
	 * Card is a UI Presenter Card on the artifact page,
	 * that accumulates all infos that are needed
	 * to present the artifact/achievement properly.
	 */
    public class Card
    {
        public string id;
        public string location;
        public string title;
        public string description;
        public string achievementDescription;
        public Sprite[] sprites;
        public bool isUnlocked;
        public int totalNumPieces;
        public int unlockedPieces;
        public int unlockStartLevelNum;
    }
}
