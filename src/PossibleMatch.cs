/*
 * A match that also stores a gem built from the two given coordinates.
 */
using UnityEngine;


public class PossibleMatch : Match
{

	public PossibleMatch(int posX, int posY) 
	{
		possibleMatchMakingGem = new Gem(posX, posY);
	}

	public Gem possibleMatchMakingGem { get; private set; }
}
