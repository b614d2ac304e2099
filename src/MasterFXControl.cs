/*
 * Scene-level effect helper. Start finds the FXRoot-tagged object, and named effect children under
 * it are then restarted or activated. It also resets or stops every Timer-tagged UIAnalogTween,
 * and animates and then deletes IntroGem-tagged objects.
 */
using UnityEngine;

public class MasterFXControl : MonoBehaviour {

	private GameObject m_FXRoot;

	private void Start()
	{
		m_FXRoot = GameObject.FindGameObjectWithTag( "FXRoot" );
	}

	public void EnableFX(string effectName)
	{
		// Every direct child with the given name is handled, not just the first. An already-active
		// child is replayed through its ParticleFireForget, while an inactive one is only
		// activated.
		foreach(Transform fxContract in m_FXRoot.transform)
		{
			if( fxContract.name == effectName )
			{
				if( fxContract.gameObject.activeSelf )
				{
					var particle = fxContract.GetComponent<ParticleFireForget>();
					particle.Play();
				}
				else
				{
					fxContract.gameObject.SetActive( true );
				}
			}
		}
	}

	public void BeginClockCount()
	{
		GameObject[] timerList = GameObject.FindGameObjectsWithTag("Timer");

		foreach( GameObject timer in timerList )
		{
			timer.GetComponent<UIAnalogTween>().Reset();
		}
	}

	public void EndClockCount()
	{
		GameObject[] timerList = GameObject.FindGameObjectsWithTag("Timer");
		
		foreach( GameObject timer in timerList )
		{
			timer.GetComponent<UIAnalogTween>().Stop();
		}
	}

	public void ForceEffectOff()
	{

	}

	public void DeleteIntroGems()
	{
		GameObject[] gemList = GameObject.FindGameObjectsWithTag("IntroGem");

		foreach( GameObject gem in gemList )
		{
			Destroy( gem ); 
		}
	}

	public void TumbleIntroGems()
	{
		GameObject[] gemList = GameObject.FindGameObjectsWithTag("IntroGem");
		
		foreach( GameObject gem in gemList )
		{
			// Each gem is shifted 200 units along -z, then tweened 8000 down and 1000 further
			// along -z over 2 to 2.6 seconds while spinning by random angles.
			gem.transform.position = gem.transform.position + new Vector3( 0, 0, -200 );
			LeanTween.move( gem, gem.transform.position + new Vector3( 0,-8000, -1000), UnityEngine.Random.Range(2.0f, 2.6f) ).setEase(LeanTweenType.easeInCubic);
			LeanTween.rotate( gem, gem.transform.rotation.eulerAngles + new Vector3(  UnityEngine.Random.Range(720f, -720f), UnityEngine.Random.Range(720f, -720f), UnityEngine.Random.Range(720f, -720f) ), UnityEngine.Random.Range(1.3f, 1.6f) ).setEase(LeanTweenType.easeInCubic); 
			gem.transform.parent = transform;
		}

		// 2.6 seconds matches the longest move duration, so deletion comes after every move tween
		// has finished.
		Invoke("DeleteIntroGems", 2.6f );
	}
}
