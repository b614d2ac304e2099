/*
 * Shows one number by swapping the renderer's shared material, using the value as the index.
 * Values outside the material array are ignored and leave the previous material in place.
 */
using UnityEngine;

public class UIHalfNumber : MonoBehaviour
{
	public Material[] m_Materials;

	private int m_CurrentIndex = -1;

	private void Start()
	{
		SetValue(0);
	}

	public void SetValue(int value)
	{
		if (value < m_Materials.Length && value >= 0)
		{
			if (value != m_CurrentIndex)
			{
				GetComponent<Renderer>().sharedMaterial = m_Materials[value];
			}
			m_CurrentIndex = value;
		}
	}
}
