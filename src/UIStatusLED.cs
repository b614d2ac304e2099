/*
 * Controls an LED made of a child light with a blink component and an optional gem mesh. Start
 * begins blinking at speed 1. Every method looks up the child by name on each call and forwards to
 * the light, its blink script or the gem's material.
 */
using UnityEngine;

public class UIStatusLED : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		startLEDBlink( 1 );
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	public void updateColor( Color color )
	{
		GameObject light = gameObject.FindChildByName( "Point light 1" );
		light.GetComponent<Light>().color = color;
		
		if( gameObject.FindChildByName( "Pink_Gem" ) != null )
		{
			// Reading .material gives this renderer its own material instance, so the color change
			// affects only this LED.
			Material newMat = gameObject.FindChildByName( "Pink_Gem" ).GetComponent<MeshRenderer>().material;
			newMat.color = color;
		}
	}
	
	public void startLEDBlink( float blinkspeed )
	{
		gameObject.FindChildByName( "Point light 1" ).GetComponent<LightOnOffAnimScript>().start( blinkspeed );
	}
	
	public void stopLEDBlink()
	{
		gameObject.FindChildByName( "Point light 1" ).GetComponent<LightOnOffAnimScript>().stop();
	}
	
	public void oneTimeBlink( float time )
	{
		gameObject.FindChildByName( "Point light 1" ).GetComponent<LightOnOffAnimScript>().oneTimeBlink( time );
	}
	
	public void setBrightness( float brightness )
	{
		gameObject.FindChildByName( "Point light 1" ).GetComponent<LightOnOffAnimScript>().setBrightness( brightness );
	}
}
