using System;
using System.Collections.Generic;
using UnityEngine;

// Display of Map node types
// gem1, gem2, gem3, diamond
// godray
// level number

// This class controls the display of a single node. What the Node Base consists of should only effect what this class needs to display itself
public class MapNodeBase : MonoBehaviour
{
    
    public GameObject gem1; 
    public GameObject gem2; 
    public GameObject gem3; 
    public GameObject diamondGem; 
	public GameObject godRay;
	public GameObject lockMode;
	public GameObject powerNode;
	public TextMesh levelNumberText;
    public GameObject nodeSummaryPanel;                     //this is the panel we pass onto one of our UINodePanel scripts
	



	/* For switching node models specially for different Game Modes */
	[System.Serializable]
	public class GameModeTextureAssignent
	{
		public GameModes gameMode;
		public Texture texture;

	}

	/// <summary>
	/// Static, so only one node on the map is tracked as showing its summary at a time.
	/// </summary>
	static public MapNodeBase currentNodeShowingSummary;
	public GameModeTextureAssignent[] textureToModeAssignments;

	//Here we prepare a dictionary
	static Dictionary<GameModes, Material> sharedMaterials;

	/* End of material switching */

    void Start()
    {
    	prepareSharedMaterials();
     
    }

	/* For switching node models specially for different Game Modes */
	private void prepareSharedMaterials()
	{
		// we only want to do this once, so return quickly if it exists
		if (sharedMaterials != null)
		{
			// The materials are static and shared by every node, so they are built once, from
			// whichever node calls this first.
			return;
		}

		sharedMaterials = new Dictionary<GameModes, Material>();

		addMaterialWithGameModeTexture(GameModes.Normal);
		addMaterialWithGameModeTexture(GameModes.TimeLimited);
		addMaterialWithGameModeTexture(GameModes.MoveLimited);
		addMaterialWithGameModeTexture(GameModes.LockAndKey);
	}
	
	private void addMaterialWithGameModeTexture( GameModes mode)
	{
		// Modes with no texture assignment get no material, and setupForGameMode leaves those
		// nodes unchanged.
		GameModeTextureAssignent assignment = textureToModeAssignments.first( (ttma) => ttma.gameMode == mode );
		
		if (assignment == null)
			return;
		
		//Material(Material source) Copy constructor
		Material nodeMat = new Material( gameObject.FindChildByName("pCylinder10").GetComponent<MeshRenderer>().sharedMaterial );
		nodeMat.SetTexture("_MainTex", assignment.texture);
		
		nodeMat.name = "NodeMat_" + mode;
		
		// Dictionary.Add throws on a duplicate key; the early return above ensures each mode is
		// added only once.
		sharedMaterials.Add(mode, nodeMat);

	}

   
    public void setupForGameMode(GameModes mode)
	{
		if (sharedMaterials == null)
		{
			prepareSharedMaterials();
		}

		if (false == sharedMaterials.ContainsKey(mode))
			return;
		
		var smr = gameObject.FindChildByName("pCylinder10").GetComponent<MeshRenderer>();
		// Setting sharedMaterial avoids creating a material instance per renderer, so every node
		// with the same mode uses one material.
		smr.sharedMaterial = sharedMaterials[mode];
	}
	
	/* End of model switching*/

	//For Scenes without arrows pointing to nodes.
	//This is triggered through an event trigger. Can pass through arguments.
	public void onClick(LevelInfo levelInfo)
	{
        transitionOut(levelInfo);
	}
    
    //Legacy: Before We decided to always show node summaries - always normalpanel
    public void showGameSummary(LevelInfo levelWinInfo, LevelInfo levelInfo)
    {
        nodeSummaryPanel.GetComponent<UINodePanel>().showGameSummaryPanel(levelWinInfo, levelInfo);
    }
	
    //Transition out.
    //Show a normal panel, need to see how many stars we've earned from the game.
	public void transitionOut(LevelInfo levelInfo)
	{
		currentNodeShowingSummary = this;
        
        // if never played before, display the never-played panel
		if (levelInfo.numStars == 0 && levelInfo.timeNeeded == 0.0f && levelInfo.numMoves == 0.0f)
        {
        	nodeSummaryPanel.GetComponent<UINodePanel>().showNeverPlayedPanel(levelInfo);
        }
        else
        {
		    nodeSummaryPanel.GetComponent<UINodePanel>().showNormalPanel(levelInfo);
        }
	}
	
	
    //This Transition In is called when we dismiss the menu panel.
	public void transitionIn()
	{
        if (nodeSummaryPanel != null)
        {
            // A null panel is tolerated here but not in transitionOut or showGameSummary.
            nodeSummaryPanel.GetComponent<UINodePanel>().hideCurrentPanel();
        }
	}
}
