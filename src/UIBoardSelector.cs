/*
 * Draws a rectangular selection frame on a board grid and fades arrow hints for the chosen power.
 * setDimensions destroys the previous frame, clones the four edge effect templates around the
 * border cells of a width by height block under root, places the rotating arrows and then calls
 * setNewPos, which moves root onto the cell at posX, posY. All clones are kept in one list that
 * activate, deactivate and the next setDimensions work on.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBoardSelector : MonoBehaviour
{
	public enum SelectorType{
		Rotate,
		Slide
	}
	
	
	public int posX;
	public int posY;
	public int width = 1;
	public int height = 8;

    public GameObject rotatingArrows;

    public float widthFactor = 182;
	List<GameObject> effects = new List<GameObject>();

	public GameObject effectLeft;
	public GameObject effectRight;
    public GameObject effectTop;
    public GameObject effectBottom;

	public GameObject root;

	public Transform rootPosition;

	public SelectorType selectorType;
	
	public void setNewPos(int posX, int posY)
	{
		this.posX = posX;
		this.posY = posY;
		
		// With a rootPosition holder, its children are read eight per posX, so posX 2, posY 3
		// picks child 19; without one, the board gives the position, taking posY first.
		if(rootPosition != null){
			
			root.transform.position = rootPosition.GetChild(posY + (posX * 8)).position;
		}
		else{
			root.transform.position = MainGameScreen.Instance.board.GetPositionFor(posY,posX);
		}
	}

	void createAt(GameObject effect, int r, int c)
	{
		// Each column shifts the clone widthFactor to the left and each row shifts it widthFactor
		// forward from the template's local offset. The z term reduces to template z plus
		// widthFactor times r, so template (10, 0, 5) at r 1, c 2 lands at (-354, 0, 187).
		var targetPos = new Vector3(-widthFactor * c + effect.transform.localPosition.x, effect.transform.localPosition.y, effect.transform.localPosition.z*2 + widthFactor * r - effect.transform.localPosition.z);
		var go = Instantiate(effect, Vector3.zero, effect.transform.rotation) as GameObject;
		go.name = r + "," + c;
		go.transform.SetParent(root.transform, false);
		go.transform.localPosition = targetPos;
		go.transform.rotation = root.transform.rotation;
		go.SetActive(true);
		effects.Add(go);
	}

    public void setDimensions(int posX, int posY, int width, int height)
	{
		foreach(var item in effects)
		{

            // Stopping emission and delaying Destroy by two seconds lets particles already emitted
            // play out before the clone is removed.
            if(item.GetComponent<ParticleSystem>() != null)
            {
                item.GetComponent<ParticleSystem>().Stop();
            }

            Destroy(item, 2);
		}
		effects.Clear();


		this.posX = posX;
		this.posY = posY;
		this.width = width;
		this.height = height;

		for (int row = 0; row < height; row++)
		{
			for (int col = 0; col < width; col++)
			{
				// Only border cells get effects and corners get two, so a 3 by 2 block, which is
				// all border, yields 10 clones.
				if(row != 0 && row != height-1 && col != 0 && col != width-1) continue;
                if(row == 0) createAt(effectTop, row, col); //up
                if(row == height - 1) createAt(effectBottom, row, col);
                if(col == 0) createAt(effectLeft, row, col);
                if(col == width - 1) createAt(effectRight, row, col);

            }

		}

        //position rotating arrows always on top left corner

        var rotArrows = gameObject.FindChildByName("RotatingArrows");
        // Width 2 and height 2 give x -91 and z 91, and the arrows keep their current height.
        var offset = new Vector3(-(width * widthFactor) / 4, rotArrows.transform.localPosition.y, (height * widthFactor) / 4);
        rotArrows.transform.localPosition = offset;

        setNewPos (posX, posY);
	}

	public void activate()
	{
		for (int i = 0; i < effects.Count; i++)
		{
			effects[i].SetActive(true);
		}
	}

	public void deactivate()
	{
		for (int i = 0; i < effects.Count; i++)
		{
			effects[i].SetActive(false);
		}
	}

	public Area getArea()
	{
		// Bounds are inclusive: the default 1 by 8 selector at (0, 0) covers (0, 0) to (0, 7).
		return new Area(posX, posY, posX + width-1, posY+height-1);
	}

    public void hideArrows(PowerType type)
    {
        hideShowArrows(type, false);

    }

    public void showArrows(PowerType type)
    {
        hideShowArrows(type, true);
    }

    void hideShowArrows(PowerType type, bool show)
    {
        switch (type)
        {
            case PowerType.Rotate2:
            case PowerType.Rotate3:
            case PowerType.Rotate4:
                showRotationArrows(type, show);
                break;
            case PowerType.SlideColumn:
            case PowerType.SlideRow:
                showSlideArrows(type, show);
                break;
        }
    }

    void showRotationArrows(PowerType type, bool show)
    {
        handleArrows("RotatingArrows", show);

        var arrows = gameObject.FindChildByName("RotatingArrows");
        arrows.transform.localPosition = new Vector3(-(width * 87.5f) + 175f / 2, 600, (width * 87.5f) - 175f / 2);
    }

    void showSlideArrows(PowerType type, bool show)
    {
        handleArrows("SlidingArrows", show);

        var arrows = gameObject.FindChildByName("SlidingArrows");
        if(type == PowerType.SlideColumn){
            // Rotate is relative, so the arrows are turned for a column once, when shown.
            if (show) arrows.transform.Rotate(new Vector3(0, 0, 90));
            arrows.transform.position = new Vector3(arrows.transform.position.x, 0, -300);
        }else
            arrows.transform.position = new Vector3(-300, arrows.transform.position.y, -300);
    }

    void handleArrows(string arrowsType, bool show)
    {
        // Only the children found by the arrow name prefix fade, moving between alpha 0 and 2/3
        // over one second.
        var arrows = gameObject.FindChildByName(arrowsType).FindChildrenByNameStart("arrow");

        var time = 1f;
        if (show)
        {
            arrowAnimation(arrows, 0f, 2f / 3f, time);
        }
        else
        {
            arrowAnimation(arrows, 2f / 3f, 0f, time);
        }
    }

    void arrowAnimation(GameObject[] arrows, float from, float to, float time)
    {
        // Returns when the first arrow already has the target alpha, so repeated calls start no
        // new fade. Only the first two arrows animate, and both are tinted pure white.
        if (arrows[0].GetComponent<SpriteRenderer>().color.a == to) return;
        LeanTween.value(arrows[0], from, to, time).setOnUpdate(f =>
        {
            arrows[0].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, f);
        }).setEase(LeanTweenType.easeOutCubic);
        LeanTween.value(arrows[1], from, to, time).setOnUpdate(f =>
        {
            arrows[1].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, f);
        }).setEase(LeanTweenType.easeOutCubic);

    }

   

}
