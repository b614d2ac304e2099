/*
 * Keeps a windowed player within an aspect-ratio range and a fullscreen player at one of two
 * resolutions. In a window, each frame whose camera aspect lies outside minAspectRatio to
 * maxAspectRation starts a coroutine that resizes the window to the exceeded limit, adjusting the
 * side the user did not change. In fullscreen, the resolution is checked once and set to the high
 * resolution unless it already equals the low or high one from SceneQualitySetting. Correcting a
 * window clears alreadyChecked, so the next fullscreen entry is checked again.
 */
using UnityEngine;
using System.Collections;

public class WindowSizeGuard : MonoBehaviour
{
	public float minAspectRatio = 1.15f;
	public float maxAspectRation = 1.777777f;

	private int lastWidth;
	private int lastHeight;

	public bool alreadyChecked
	{
		get;
		set;
	}
	
	// Use this for initialization
	void Start ()
	{
		lastWidth = Screen.width;
		lastHeight = Screen.height;
		alreadyChecked = false;
	}
	
	void Update ()
	{
		if(!Screen.fullScreen)
		{
			if(Camera.main.aspect < minAspectRatio || Camera.main.aspect > maxAspectRation)
			{
				StartCoroutine(changeSize(Camera.main.aspect < minAspectRatio));
				alreadyChecked = false;
			}
		}

		if(Screen.fullScreen && !alreadyChecked)
		{
			Resolution lowRes = SceneQualitySetting.getLowRes();
			Resolution highRes = SceneQualitySetting.getHighRes();

			if(!(Screen.width == lowRes.width && Screen.height == lowRes.height) && !(Screen.width == highRes.width && Screen.height == highRes.height))
			{
				Screen.SetResolution(highRes.width, highRes.height, true);
			}

			alreadyChecked = true;
		}
	}

	System.Collections.IEnumerator changeSize(bool minAspect)
	{
		float maxWaitTime = 5f;
		float startTime = Time.time;

		// Waits two frames before reading the screen size, and stops if fullscreen was entered in
		// the meantime.
		yield return null;
		yield return null;

		if(Screen.fullScreen)
			yield break;

		int width = Screen.width;
		int height = Screen.height;

		// On the macOS player, the resize is retried each frame for up to five seconds until
		// changeSizeWindows makes a change; elsewhere it runs once.
		if(UnityEngine.Application.platform == RuntimePlatform.OSXPlayer)
		{
			while(Time.time - startTime < maxWaitTime)
			{
				if(changeSizeWindows(width, height, minAspect))
					yield break;

				yield return null;
			}
		}
		else
			changeSizeWindows(width, height, minAspect);
	}

	bool changeSizeWindows(int width, int height, bool minAspect)
	{
		int newHeight = height;
		int newWidth = width;

		// A width change sets the height and a height change sets the width; for example, width
		// 1000 with the 1.15 limit gives a height of round(869.57) = 870. If neither side changed,
		// nothing is resized.
		if(lastWidth != width)
			newHeight = (int)Mathf.Round(width/(minAspect ? minAspectRatio : maxAspectRation));
		else if(lastHeight != height)
			newWidth = (int)Mathf.Round(height*(minAspect ? minAspectRatio : maxAspectRation));

		if(newWidth == width && newHeight == height)
		{
			return false;
		}

		// Stored before resizing, so the next call sees the new size as the user's last size.
		lastWidth = newWidth;
		lastHeight = newHeight;
		Screen.SetResolution(newWidth, newHeight, false);
		return true;
	}
}
