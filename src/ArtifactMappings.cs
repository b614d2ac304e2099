/*
 * A ScriptableObject asset holding designer-edited tables of artifacts, each made of pieces that
 * unlock at set levels, and of achievements with their reward and display data. It answers two
 * queries over these tables: which artifact has a piece unlocking at a given level in a given
 * location, and which achievement has a given id. getArtifact returns null when the artifact array
 * is unset or nothing matches.
 */
using UnityEngine;

public class ArtifactMappings : ScriptableObject
{
	[System.Serializable]
	public class ArtifactPiece
	{
		public Sprite sprite;
		public int pieceUnlocksAtLevel;
	}
	[System.Serializable]
	public class ArtifactMapping
	{
		public string UNITY_ARRAY_TITLE;
		public string id;
		public string unlockLocation;
		public int amountOfLostGemsRewarded;

		public ArtifactPiece[] pieces;

		public string title;
		public string description;
		
	}

	public ArtifactMapping[] artifacts;
	
	
	
	[System.Serializable]
	public class AchievementMapping
	{
		public string id;
		public int amountOfLostGemsRewarded;

		public Sprite sprite;
		
		public string title;
		public string description;
		public bool isGold;
	}
	
	public AchievementMapping[] achievements;


	public ArtifactMapping getArtifact(string location, int levelNumber) {
        if (artifacts == null) return null;
        
		// The location comparison ignores case because both sides are lowered before comparing.
		ArtifactMapping[] locationArtifacts = artifacts.filter(
			(artifact) => artifact.unlockLocation.ToLower() == location.ToLower()
		);

		ArtifactMapping found = null;
		locationArtifacts.forEach((a) => {
			// The level is compared after subtracting one, so a piece set to level 5 matches
			// levelNumber 4. Because found is overwritten on each match, the last matching
			// artifact in the array wins.
			ArtifactPiece contained = a.pieces.first((b) => b.pieceUnlocksAtLevel -1 == levelNumber);
			if (contained != null) {
				found = a;
			}
		});
		return found;
	}


     public AchievementMapping getAchievement(string achievementId) {
        // Returns null without searching when the array is unset. An id match is exact and
        // case-sensitive.
        if (achievements == null) return null;

		return achievements.first((a) => a.id == achievementId);
        
	}



}
