/*
 * Logs the attached RectTransform's offsetMin to the console every frame.
 */
using UnityEngine;

public class GUITest : MonoBehaviour
{
	void Start()
	{

	}

	void Update()
	{
		Debug.Log(GetComponent<RectTransform>().offsetMin);
	}
}
