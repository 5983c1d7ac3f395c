/*
 * Copies the attached Text's string into a field on wake, and SetText overwrites that field.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerScript : MonoBehaviour
{
    private string text;

    // Use this for initialization
    private void Awake()
    {
        text = gameObject.GetComponent<Text>().text;
    }

    public void SetText(string newText)
    {
        text = newText;
    }
}
