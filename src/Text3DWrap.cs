using UnityEngine;


[RequireComponent(typeof(TextMesh))]
public class Text3DWrap : MonoBehaviour 
{
    private TextMesh _text;
	private string curText;
	public int maxCharAmount=30;
	// Use this for initialization
	void Start () 
    {
        this._text = this.gameObject.GetComponent<TextMesh>();

	}
	
	// Update is called once per frame
	void Update () 
    {
		//only if there is actually a change.
		if(curText != _text.text){
			curText = UILevelCompletion.resolveTextSize(_text.text,maxCharAmount);
		
			_text.text = curText;

		}
	}
}
