/*
 * Prints the colour of the UI Graphic on this object once when the scene starts.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestScript : MonoBehaviour
{
    public int samples;

    private void Start()
    {
        print(GetComponent<Graphic>().color);
    }

    private void TestFunction()
    {
    }
}
