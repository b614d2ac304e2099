using UnityEngine;
using System.Collections;
 
[AddComponentMenu("Utilities/HUDFPS")]
public class HUDFPS : MonoBehaviour
{
     
    public Rect startRect = new Rect( 200, 0, 200, 25 ); // rectangle for our FPSCounter
    public bool updateColor = true; // do you want the color to change if the FPS gets low
    public bool allowDrag = true; // do you want to allow the dragging of the FPS window
    public float frequency = 0.5f; // the update frequency of the fps
    public int nbDecimal = 1; // how many decimal do you want to display
    public GameObject[] toggleItems;

 
    private float accum = 0.0f; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private Color color = Color.white;
    private string sFPS = string.Empty;
    private GUIStyle style;
	private bool showToggleItems = false;
    
    
    void Start()
    {
        StartCoroutine(FPS());
    }
     
    void Update()
    {
        // Adds each frame's rate, scaled by time scale. FPS() divides the sum by the frame count,
        // e.g. 0.02 s frames at scale 1 add 50 each and average to 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
    }
    
    IEnumerator FPS() {
        // Infinite loop executed every "frequency" seconds.
        while(true) {
            // Update the FPS
            float fps = accum/frames;
            // The decimal count is clamped to 0–10, so nbDecimal 1 gives format "f1".
            sFPS = fps.ToString("f"+Mathf.Clamp(nbDecimal, 0, 10));
            
            color = (fps >= 30)?Color.green:((fps > 10)?Color.red:Color.yellow);
            
            // Resetting here makes each reading cover only the last interval.
            accum = 0.0f;
            frames = 0;
            
            yield return new WaitForSeconds(frequency);
        }
    }
 
    void OnGUI()
    {
    	// Copy the default button skin, change the color and the alignement
    	if(style == null) {
        style = new GUIStyle(GUI.skin.button);
        style.normal.textColor = Color.white;
        style.alignment = TextAnchor.MiddleCenter;    		
    	}
         
        GUI.color = (updateColor) ? color : Color.white;
        // The returned rect is stored so a drag persists across frames.
        startRect = GUI.Window(0, startRect, DoMyWindow, string.Empty);
        
        if(showToggleItems == true) {
	        float yPos = startRect.y + startRect.height + 10;
	        
	        float itemHeight = 20;
	        
	        for(int i = 0; i < toggleItems.Length; i++) {
   				
   				// Null entries are skipped without leaving a gap.
   				if(toggleItems[i] == null) {
   					continue;
   				}
   				
	        	bool isEnabled = toggleItems[i].activeSelf;
	        	
	        	bool toggleState = GUI.Toggle(new Rect(startRect.x, yPos, Screen.width, itemHeight), isEnabled, toggleItems[i].name);
	        	
	        	if(toggleState != isEnabled) {
	        		toggleItems[i].SetActive(!isEnabled);
	        	}
	        	
	            yPos += itemHeight;        	
	        }
        
        }
    }
 
     
    // Make the contents of the window
    void DoMyWindow(int windowID) {
        // Clicking the counter shows or hides the toggle list.
        if(GUI.Button(new Rect(0, 0, startRect.width, startRect.height), sFPS + " FPS [" + Application.loadedLevelName + "]", style)) {
			showToggleItems = !showToggleItems;        
        }
        if(allowDrag) {
            GUI.DragWindow(new Rect(0,0, Screen.width, Screen.height));
        }
    }

}
