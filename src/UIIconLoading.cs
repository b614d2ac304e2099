/*
 * Shows and hides a loading icon by toggling its GameObject; Destroy only hides it.
 */
using UnityEngine;

public class UIIconLoading : MonoBehaviour
{
    public void Destroy()
    {
        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
