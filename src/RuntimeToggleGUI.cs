/*
 * Draws a panel in the top-right corner that lists the assigned objects, each as a button showing
 * "[x]" or "[  ]" that flips the object's active state when tapped. All sizes scale with the
 * screen width against a base of 1024 pixels.
 */
using UnityEngine;

public class RuntimeToggleGUI : MonoBehaviour {
	public GameObject[] items;
	
	private int boxHeight = 40;
	
	private GUIStyle buttonStyle = new GUIStyle();
	private GUIStyle boxStyle = new GUIStyle();
	
	void Awake () {
	
		boxStyle.alignment = TextAnchor.UpperCenter;
		boxStyle.normal.textColor = Color.white;
		// A 2x2 texture of half-transparent black gives the title box its translucent background.
		boxStyle.normal.background = MakeTex( 2, 2, new Color( 0f, 0f, 0f, 0.5f ) );


		
		buttonStyle.alignment = TextAnchor.MiddleLeft;
		buttonStyle.normal.textColor = Color.white;
	}
	
	void OnGUI () {
		// For example, at 2048 pixels wide the scale is 2, so the panel is 340 wide, rows are 60
		// high and the title font is 40.
		float uiScaleCorrect = Screen.width / 1024.0f;

		int width = (int)(170 * uiScaleCorrect);		
		int xPos = Screen.width - width - 10;
		int boxYPos = 10;
		int yPos = boxYPos;

		yPos += 30; //padding
		int itemX = xPos + 10;
		int itemWidth = width - 20;
		int itemHeight = (int)(30 * uiScaleCorrect);
		
		boxStyle.fontSize = (int)(20 * uiScaleCorrect);
		buttonStyle.fontSize = (int)(15 * uiScaleCorrect);
		
		
		if(items != null && items.Length > 0) {
			GUI.backgroundColor = Color.black;
					
			GUI.Box(new Rect(xPos, boxYPos, width, boxHeight), "Tap to Toggle", boxStyle);
			
			
			for (int i = 0; i < items.Length; i++) {
				if(items[i] != null) {
					
					if(GUI.Button(new Rect(itemX, yPos, itemWidth, itemHeight), (items[i].activeSelf ? "[x] ":"[  ] ") + items[i].name, buttonStyle)) {
						items[i].SetActive(!items[i].activeSelf);
					}
					
				}
				// Null slots still move the row position down, which leaves an empty gap.
				yPos += itemHeight;
				
			}
					
			// The final y position becomes the box height for the next frame, so the background
			// covers all rows after the first draw.
			boxHeight = yPos;
		}
	}
	
	private Texture2D MakeTex(int width, int height, Color col) {
		Color[] pix = new Color[width * height];
		for( int i = 0; i < pix.Length; ++i )
		{
		    pix[ i ] = col;
		}
		Texture2D result = new Texture2D( width, height );
		result.SetPixels( pix );
		result.Apply();
	 
		return result;
	}
}
