/*
 * Effect that sends every object tagged IntroGem tumbling away when initialized: each is pushed
 * 200 units along negative z, then moved 8000 down and 1000 further back over 2 to 2.6 s while
 * spinning by up to 720 degrees either way on each axis.
 */
using UnityEngine;

public class TumbleIntroGemsFX: Effect
{
	private GameObject[] gems;
	public override void initialize ()
	{
		gems = GameObject.FindGameObjectsWithTag ("IntroGem");
		tumbleIntroGems ();
	}
	
	public override void update ()
	{
		
	}
	
	public void deleteIntroGems ()
	{
		// Finds the tagged objects again rather than using the cached array.
		GameObject[] introGems = GameObject.FindGameObjectsWithTag ("IntroGem");
		foreach (GameObject obj in introGems) {
			GameObject.Destroy (obj);
		}
		
	}
	
	public void tumbleIntroGems ()
	{
		foreach (GameObject gem in gems) {
			gem.transform.position = gem.transform.position + new Vector3 (0, 0, -200);
				
			LeanTween.move (gem, gem.transform.position + new Vector3 (0, -8000, -1000), UnityEngine.Random.Range (2.0f, 2.6f)).setEase (LeanTweenType.easeInCubic);
			LeanTween.rotate (gem, gem.transform.rotation.eulerAngles + new Vector3 (UnityEngine.Random.Range (720f, -720f), UnityEngine.Random.Range (720f, -720f), UnityEngine.Random.Range (720f, -720f)), UnityEngine.Random.Range (1.3f, 1.6f)).setEase (LeanTweenType.easeInCubic);
		
		}
	}
}
