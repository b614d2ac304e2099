/*
 * Plays a win banner effect each time the object is enabled: the white text fades in and out while
 * it scales up to five times over one second, after which it is made transparent and returned to
 * its start scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class YouWinText : MonoBehaviour 
{
    public GameObject m_Text = null;
    private Text m_TextComponent = null;
    
    Vector3 m_TextStartScale;
    
    private LTDescr m_ValueTween;
    
    private LTDescr m_ScaleTween;

    void Start () 
    {
        if(m_Text != null)
        {
            m_TextComponent = m_Text.GetComponent<Text>();
        }
        if(m_Text != null)
        {
            m_TextStartScale = m_Text.transform.localScale;
        }
    }
    
    void OnEnable()
    {
        if(m_Text != null)
        {
            // Ping-pong with a loop count of 2 gives one fade in and one fade out, 0.5 seconds
            // each.
            m_ValueTween = LeanTween.value(m_Text, 0.0f, 1.0f, 0.5f)
                .setLoopPingPong()
                .setOnUpdate(OnTweenUpdate)
                .setLoopCount(2);
        }
        if(m_Text != null)
        {
            m_ScaleTween = LeanTween.scale(m_Text, new Vector3(5.0f, 5.0f, 5.0f), 1.0f).setOnComplete(OnTweenComplete);
        }
    }
    
    void OnDisable ()
    {
        if(m_ValueTween != null)
        {
            m_ValueTween.cancel();
            m_ValueTween = null;
        }
        if(m_ScaleTween != null)
        {
            m_ScaleTween.cancel();
            m_ScaleTween = null;
        }
        // Disabling cancels both tweens and runs the completion step, so the text is left
        // transparent at its start scale even when interrupted.
        OnTweenComplete();
    }
    
    void OnTweenUpdate (float value)
    {
        if(m_TextComponent != null)
        {
        m_TextComponent.color = new Color(1.0f, 1.0f, 1.0f, value);
        }
    }
    
    void OnTweenComplete ()
    {
        if(m_TextComponent != null)
        {
        m_TextComponent.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
        if(m_Text != null)
        {
        m_Text.transform.localScale = m_TextStartScale;
        }
    }
}
