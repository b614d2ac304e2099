/*
 * Records this object's camera while F9 is toggled on, writing each frame as raw ARGB32 bytes to
 * numbered .dump files, then converts one dump per frame to PNG after recording stops. Recording
 * alternates two render textures: each frame renders into one and reads back the one rendered the
 * frame before, so file k holds the k-th rendered frame and the last render is never written.
 * frameCounter links the two phases and returns to zero once conversion finishes.
 */
using UnityEngine;
using System.IO;
using System;

[RequireComponent(typeof(Camera))]
public class CaptureCam : MonoBehaviour
{
    private bool shouldRecord;
    private Camera _cam;
    private RenderTexture rt0, rt1;
    private Texture2D buffer;
    private Rect readFromRect;
    private int frameCounter;
    private int frameCounterThisSecond;
    private bool wasRecording;
    private int currentFrame;

    public int captureWidth = 1920;
    public int captureHeight = 1080;
    public string directory = @"C:\screen-capture";
    public string information = "The capture key is F9";


    private float lastTime = -1;

    void Awake()
    {
        _cam = gameObject.GetComponent<Camera>();

        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // All created once at captureWidth × captureHeight; at the defaults one raw dump is 1920 ×
        // 1080 × 4 = 8,294,400 bytes.
        buffer = new Texture2D(captureWidth, captureHeight, TextureFormat.ARGB32, false);
        rt0 = new RenderTexture(captureWidth, captureHeight, 24);
        rt1 = new RenderTexture(captureWidth, captureHeight, 24);
        readFromRect = new Rect(0, 0, captureWidth, captureHeight);
    }
    

    private string ScreenShotName(int width, int height, int index)
    {
        return string.Format("{0}/screen_{1}x{2}_{3}.dump",
                             directory, width, height, index);
    }

    void LateUpdate()
    {
		// Each F9 press flips recording on or off.
		shouldRecord ^= Input.GetKeyDown (KeyCode.F9);

		if (shouldRecord)
		{
			captureToBuffer(rt0);
			
			var t = rt0;
			rt0 = rt1;
			rt1 = t;
			
			// On the first recorded frame nothing was rendered the frame before, so no file is
			// written.
			if (frameCounter > 0)
			{
				string filename = ScreenShotName(captureWidth, captureHeight, frameCounter);
				dumpBufferToDisk(filename, rt0);
				wasRecording = true;
			}
			++frameCounterThisSecond;
			++frameCounter;
			
			// Frames are counted over windows of at least two seconds and halved; lastTime starts
			// at -1, so the first recorded frame logs at once.
			if (Time.time - lastTime > 2.0f)
			{
				Debug.Log("Recording with FPS: " + (float)frameCounterThisSecond / 2.0f);
				frameCounterThisSecond = 0;
				lastTime = Time.time;
			}
			
			currentFrame = 0;
		}
		else if (wasRecording)
		{
			++currentFrame;
			updateProgress();
			
			convertFrame(ScreenShotName(captureWidth, captureHeight, currentFrame));
			
			// After n recorded frames, files 1..n-1 exist, so conversion ends once currentFrame
			// reaches n - 1.
			if (currentFrame >= frameCounter - 1)
			{
				Debug.Log("Sucessfully converted " + frameCounter + " frames");
				wasRecording = false;
				currentFrame = 0;
				frameCounter = 0;
			}
		}
    }

	void OnDestroy()
	{
		if (frameCounter != 0)
		{
			Debug.LogError("Some frames are not converted!");
		}
	}

    void updateProgress()
    {
    }

    // Called once per frame after recording has stopped.
    // It will read frame data from disk, and convert raw to a png file
    void convertFrame(string filename)
    {
        byte[] bytes = File.ReadAllBytes(filename);
        // LoadRawTextureData needs bytes matching buffer's size and format, which the dumps
        // written from this same buffer have.
        buffer.LoadRawTextureData(bytes);
        buffer.Apply();
        File.Delete(filename);
        File.WriteAllBytes(filename.Replace(".dump", ".png"), buffer.EncodeToPNG());
    }

    // Render the main camera onto RenderTexture
    void captureToBuffer(RenderTexture rt)
    {
        _cam.targetTexture = rt;
        _cam.Render();
        // Clearing targetTexture returns the camera to the screen, so recording adds one render
        // per frame on top of the normal one.
        _cam.targetTexture = null;
    }

    // Dump the RenderTexture content onto disk as raw texture data (in ARGB32
    // format)
    void dumpBufferToDisk(string filename, RenderTexture rt)
    {   
        RenderTexture.active = rt;
        // ReadPixels copies from the active render texture into buffer's CPU copy; no Apply is
        // needed because only the raw bytes are read next.
        buffer.ReadPixels(readFromRect, 0, 0);
        RenderTexture.active = null;
        var bytes = buffer.GetRawTextureData();
        File.WriteAllBytes(filename, bytes);
    }
}
