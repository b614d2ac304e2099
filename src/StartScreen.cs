/*
 * Runs the opening sequence: it sets the screen resolution on first launch, warms up shaders for
 * the current quality level and shows branding splash images found under the streaming assets
 * folder. Each image loads in its own coroutine; the display starts when the first one arrives and
 * steps through the loaded images every 3.5 seconds. Afterwards a platform video canvas is shown
 * if one applies, otherwise a 3 second timer calls OnTimeOutComplete, which loads the main game
 * scene in precaching mode. A mouse click at any time jumps straight to that step.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine.UI;

public class StartScreen : MonoBehaviour
{
    public const string DB_VERSION = "2015-11-27 15:26";

    public ShaderVariantCollection shadersToWarmUp;
    public ShaderVariantCollection shadersToWarmUpLQ;
    public Image splashImage;
    public Text revNumberText;
    public GameObject videoCanvasWindows;
    public GameObject videoCanvasOSX;
    private GameObject enableAfterPortalSplashes;

    private List<Texture2D> splashes = new List<Texture2D>();
    private Sprite backUpSpriteNorretec;

    private bool clicked = false;

    public StoreItemEditor storeItemsCached;
    public static StoreItemEditor storeItems;

    private Portal portalRelease; 

    enum Portal
    {
        BigFish,
        iWin,
        GameHouse,
        None
    }

    void Start()
    {
        // Copies the inspector reference into the static field so other code can reach the store
        // items through the class.
        storeItems = storeItemsCached;

        StartCoroutine(prepareResolution());

        if (SceneQualitySetting.isHighQualitySetting())
        {
            if (shadersToWarmUp != null)
            {
                shadersToWarmUp.WarmUp();
            }
        }
        else
        {
            if (shadersToWarmUpLQ != null)
            {
                shadersToWarmUpLQ.WarmUp();
            }
        }

        // Keeps the scene's original splash sprite so it can be restored once the splashes end or
        // the user clicks.
        backUpSpriteNorretec = splashImage.sprite;
        string[] splashes = getSplashFilelist(!SceneQualitySetting.isHighQualitySetting());
        splashes.forEach((file, index) =>
        {
            StartCoroutine(addSplash(file, index));
        });

        // Only OSX and Windows have a video canvas; on other platforms the field stays null and
        // the timer path is used.
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            enableAfterPortalSplashes = videoCanvasOSX;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            enableAfterPortalSplashes = videoCanvasWindows;
        }

        // With no splash images nothing would start the presentation, so the post-splash step is
        // triggered here directly.
        if (splashes.Length == 0)
        {
            if (enableAfterPortalSplashes != null)
            {
                enableAfterPortalSplashes.SetActive(true);
            }
            else
            {
                LeanTween.value(this.gameObject, 0, 1, 3.0f).setOnComplete(OnTimeOutComplete);
            }
        }

        StartCoroutine(setSVNRevNumber());
    }

    private IEnumerator prepareResolution()
    {
       // The stored width key marks that the resolution was already set, so the rest runs only
       // while that player pref is absent.
       if(PlayerPrefs.HasKey("sw"))
           yield break;
       

        Resolution r = SceneQualitySetting.getLowRes();
       

        r = SceneQualitySetting.getHighRes();
       
        Screen.SetResolution(r.width, r.height, true);

        PlayerPrefs.SetInt("sw",Screen.width);
        PlayerPrefs.SetInt("sh",Screen.height);


        PlayerPrefs.Save();


        yield return null;
        

    }

    void Update()
    {
        // Releasing any of the three mouse buttons skips the remaining splashes and loads the main
        // game.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
        {
            splashImage.sprite = backUpSpriteNorretec;
            clicked = true;
            OnTimeOutComplete();
        }
    }

    public void afterMovieStuff()
    {
        LeanTween.value(this.gameObject, 0, 1, 3.0f).setOnComplete(OnTimeOutComplete);
    }

    private void checkDatabase(string dbVersion)
    {
        if (!PlayerPrefs.HasKey("_ver") || (PlayerPrefs.GetString("_ver", string.Empty)) != dbVersion)
        {

        }
    }

    public IEnumerator addSplash(string path, int index)
    {
        WWW request = new WWW("file://" + path);

        yield return request;

        // Loads can finish in any order, so the index is clamped to the current count; e.g. if
        // index 2 finishes first into an empty list it is inserted at 0.
        splashes.Insert(index > splashes.Count ? splashes.Count : index, request.texture);

        // The keyword in the file path sets the portal value, which later picks the background
        // colour.
        if (path.Contains("bigfish"))
        {
            portalRelease = Portal.BigFish;
        }
        else if (path.Contains("iwin"))
        {
            portalRelease = Portal.iWin;
        }
        else if (path.Contains("gamehouse"))
        {
            portalRelease = Portal.GameHouse;
        }

        // Only the first image starts the presentation; later images just join the list.
        if (index == 0)
        {
            startSplashPresentation(0);
        }

        yield return null;
    }

    private void startSplashPresentation(int index)
    {
        // The sequence ends once the index passes the images loaded so far, restoring the original
        // sprite on a black background.
        if (index >= splashes.Count)
        {
            splashImage.sprite = backUpSpriteNorretec;
            Camera.main.backgroundColor = Color.black;

            if (enableAfterPortalSplashes != null)
            {
                enableAfterPortalSplashes.SetActive(true);
            }
            else
            {
                LeanTween.value(this.gameObject, 0, 1, 3.0f).setOnComplete(OnTimeOutComplete);
            }

            return;
        }

        // The pixel at (1,1), near the image corner, becomes the camera background for every
        // portal value but one, which uses a fixed colour.
        var pixel = splashes[index].GetPixel(1,1);

        if (portalRelease == Portal.BigFish)
        {
            Camera.main.backgroundColor = new Color(0f, 53f / 255.0f, 101f / 255.0f);
        }
        else if (portalRelease == Portal.iWin)
        {
            Camera.main.backgroundColor = pixel;
        }
        else if (portalRelease == Portal.GameHouse)
        {
            Camera.main.backgroundColor = pixel;
        }
        else
        {
            Camera.main.backgroundColor = pixel;
        }

        splashImage.sprite = Sprite.Create(splashes[index], new Rect(0f, 0f, splashes[index].width, splashes[index].height), new Vector2(0.5f, 0.5f));
        LeanTween.value(this.gameObject, 0, 1, 3.5f).setOnComplete(() => startSplashPresentation(index + 1));
    }

    void OnTimeOutComplete()
    {
        Analytics.submitSystemInfo(this);
        MainGameScreen.isOnlyForPrecaching = true;
        Application.LoadLevel("MainGame");
    }

    private IEnumerator setSVNRevNumber()
    {
        string path = "file:///" + Application.dataPath + "/StreamingAssets/";
        WWW request = new WWW(path + "svnrevision.txt");

        yield return request;

        if (request != null)
        {
            // Dollar signs and the 'Revision:' label are stripped from the file text, leaving only
            // the value shown as 'rev. ...' and passed to analytics.
            var svnRev = request.text.Replace("$", string.Empty).Replace("Revision:", string.Empty).Trim();

            if (revNumberText != null)
            {
                revNumberText.text = "rev. " + svnRev;
                Analytics.svnRev = svnRev;
            }

            checkDatabase(DB_VERSION);
        }
        else
        {
            if (revNumberText != null)
            {
                revNumberText.gameObject.SetActive(false);
            }
        }

        yield return null;
    }

    private string[] getSplashFilelist(bool isLowQuality)
    {
        string path = Path.Combine(Application.streamingAssetsPath, "branding/");
        if (!Directory.Exists(path))
        {
            return new string[0];
        }

        var files = Directory.GetFiles(path);

        // Extension checks are case sensitive and the quality tag must sit right before a dot;
        // e.g. 'logo_highq.png' is kept only in high quality.
        return files.filter(file => (
        file.EndsWith(".jpg") ||
        file.EndsWith(".jpeg") ||
        file.EndsWith(".png") ||
        file.EndsWith(".tiff") ||
        file.EndsWith(".bmp")) &&
        (
        isLowQuality ? file.Contains("_lowq.") : file.Contains("_highq.")));
    }
}
