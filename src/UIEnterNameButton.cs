/*
 * Shows this button only while the trimmed text, minus "@;@", isn't empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIEnterNameButton : MonoBehaviour
{
    public void textChange(string newText)
    {
        gameObject.SetActive(!string.IsNullOrEmpty(newText.Trim().Replace("@;@", string.Empty)));
    }    
}
