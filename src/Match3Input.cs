/*
 * Dispatches mouse input, and touches simulated as mouse input, to Match3Touchable components. On
 * a press it raycasts from the main camera, walks up each hit's parents to the nearest
 * Match3Touchable, and the first whose Begin returns true becomes current; if none accepts, the
 * default handler is tried. While the button is held the current handler gets Move each frame, and
 * on release it gets End. Input is dropped, ending any active gesture, while Match3Utility
 * disables it, and is ignored while a UI object other than "LoadoutPanel" is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Match3Input : MonoBehaviour
{
    public Match3Touchable m_DefaultHandler;

    Match3Touchable m_Current;

    void Start()
    {
        Input.simulateMouseWithTouches = true;
    }

    void Update()
    {
		//disallow input when Match3Utility says so
		if (!(Match3Utility.Instance==null) && !Match3Utility.Instance.IsInputUpdateEnabled)
        {
            if (m_Current != null)
            {
                m_Current.End();
                m_Current = null;
            }
            return;
        }

        if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.name != "LoadoutPanel")
        {
            return;
		}

        if (Input.GetMouseButtonDown(0))
        {
            // A leftover gesture is ended before a new one starts, so no handler misses its End.
            if (m_Current != null)
            {
                m_Current.End();
                m_Current = null;
            }

            Vector3 mousePos = Input.mousePosition;

            Ray ray = Camera.main.ScreenPointToRay(mousePos);
            // RaycastAll returns hits in no guaranteed order, so the accepting handler is not
            // necessarily the nearest one.
            RaycastHit[] hits = Physics.RaycastAll(ray, 20000f);
            foreach (RaycastHit hit in hits)
            {
                Transform trans = hit.transform;

                Match3Touchable handle = null;
                
                // Colliders on child objects still reach a handler placed on an ancestor.
                while (trans != null)
                {
                    handle = trans.GetComponent<Match3Touchable>();
                    if (handle != null)
                        break;

                    trans = trans.parent;
                }

                if (handle == null)
                    continue;

                // A false return lets the next hit, and then the default handler, try the press.
                if (handle.Begin(mousePos))
                {
                    m_Current = handle;
                    break;
                }
            }
            // if no one handle the call, we set m_DefautHandler to handle the call
            if (m_Current == null && m_DefaultHandler != null && m_DefaultHandler.Begin(mousePos))
            {
                
                m_Current = m_DefaultHandler;
            } 
        }
        else if (m_Current != null)
        {
            if (Input.GetMouseButton(0))
            {
                // Move is only sent while the button stays down; the release frame goes to End
                // instead.
                m_Current.Move(Input.mousePosition);
            }
            else
            {
                m_Current.End();
                m_Current = null;
            }
        }
    }
}
