/*
 * Shades every tile of an 8 by 8 grid outside a chosen rectangle by covering the rest with up to
 * four quads, finding tiles by their names "Tile (x, y)" counted from 1. Start gives all quads one
 * small texture filled with m_areaColor. Setup measures the tile pitch and hands each band to
 * SetupQuad, which moves it onto the plane z = m_depth and sizes it to line up with the tiles as
 * seen from m_camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class AreaEmphasize : MonoBehaviour 
{
    [SerializeField]
    public GameObject m_LeftQuad;

    [SerializeField]
    public GameObject m_RightQuad;
    
    [SerializeField]
    public GameObject m_TopQuad;
    
    [SerializeField]
    public GameObject m_BottomQuad;
    
    [SerializeField]
    public Camera m_camera;
    
    /// <summary>
    /// Z of the plane the quads are moved to; they are scaled so that, seen from m_camera, they
    /// cover the tiles at whatever depth those sit.
    /// </summary>
    public float m_depth = -310;

    public float m_scale = 1.0f;

    public Color m_areaColor = new Color (0, 0, 0, 0.5f);
    
    private Vector2 m_tileSize;

    private Texture2D m_texture = null;
    
    void Start () 
    {
        // m_areaColor is read only here, so changing it after Start has no visible effect;
        // Apply(true, true) uploads with mipmaps and drops the CPU copy of the pixels.
        m_texture = new Texture2D(4, 4);
        Color[] col = new Color[16];

        for (int i = 0; i < 16; ++i)
            col[i] = m_areaColor;

        m_texture.SetPixels (col);
        m_texture.Apply (true, true);
        m_LeftQuad.GetComponent<Renderer>().material.mainTexture = m_texture;
        m_RightQuad.GetComponent<Renderer>().material.mainTexture = m_texture;
        m_TopQuad.GetComponent<Renderer>().material.mainTexture = m_texture;
        m_BottomQuad.GetComponent<Renderer>().material.mainTexture = m_texture;
    }

    void Update ()
    {
    }

    public void Setup(int x0, int y0, int x1, int y1)
    {
        string tile00 = "Tile (1, 1)";
        GameObject tile00obj = GameObject.Find(tile00);

        string tile11 = "Tile (2, 2)";
        GameObject tile11obj = GameObject.Find(tile11);

        if (null == tile00obj || null == tile11obj)
            return;

        Vector3 pos0 = tile00obj.transform.position;
        Vector3 pos1 = tile11obj.transform.position;
        // The distance between two diagonal neighbours' centers gives one tile's width and height;
        // SetupQuad adds this because corner positions are tile centers.
        m_tileSize = new Vector2 (Mathf.Abs (pos1.x - pos0.x), Mathf.Abs (pos1.y - pos0.y));


        // Top and bottom bands take full rows, while left and right take only rows y0..y1, so the
        // bands don't overlap; a band with no rows or columns is hidden.
        if (y0 > 1)
            SetupQuad(ref m_TopQuad, 1, 1, 8, (y0-1));
        else
            m_TopQuad.SetActive (false);

        if (y1 < 8)
            SetupQuad(ref m_BottomQuad, 1, (y1+1), 8, 8);
        else
            m_BottomQuad.SetActive (false);

        if (x0 > 1)
            SetupQuad(ref m_LeftQuad, 1, y0, (x0-1), y1);
        else
            m_LeftQuad.SetActive (false);

        if (x1 < 8)
            SetupQuad(ref m_RightQuad,  (x1+1), y0, 8, y1);
        else
            m_RightQuad.SetActive (false);
    }

    private void SetupQuad(ref GameObject quad, int x0, int y0, int x1, int y1)
    {
        string tile00 = string.Format("Tile ({0}, {1})", x0, y0);
        GameObject tile00obj = GameObject.Find(tile00);
        
        string tile11 = string.Format("Tile ({0}, {1})", x1, y1);
        GameObject tile11obj = GameObject.Find(tile11);
        
        if (null != tile00obj && null != tile11obj)
        {
            Vector3 pos0 = tile00obj.transform.position;
            Vector3 pos1 = tile11obj.transform.position;
            Vector3 center = (pos0 + pos1) * 0.5f;
            
            Vector3 dir = center - m_camera.transform.position;

            // Factor along the camera ray that reaches z = m_depth, e.g. camera at z -400 and
            // tiles at z 0: n = 90 / 400 = 0.225.
            float n = (m_depth - m_camera.transform.position.z) / dir.z;

            dir *= n;

            center = m_camera.transform.position + dir;

            quad.transform.position = new Vector3 (center.x, center.y, m_depth);

            Vector2 quadSize = new Vector2 (Mathf.Abs (pos1.x - pos0.x), Mathf.Abs (pos1.y - pos0.y));
            // Center-to-center span plus one tile gives the edge-to-edge size, shrunk by n like
            // the position; e.g. columns 1..8 with tile width 1 give 7 + 1 = 8 before scaling.
            quadSize = (quadSize + m_tileSize) * m_scale * n;
            quad.transform.localScale = new Vector3 (quadSize.x, quadSize.y, 1);

            quad.SetActive (true);
        }
        
    }


    public void HideAll()
    {
        m_LeftQuad.SetActive (false);
        m_RightQuad.SetActive (false);
        m_TopQuad.SetActive (false);
        m_BottomQuad.SetActive (false);
    }
}
