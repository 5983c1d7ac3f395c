/*
 * UI click handlers that load a scene by build index, reload the current scene by name, or quit
 * the application.
 */
using UnityEngine;

public class LoadOnClick : MonoBehaviour
{
    int level;

    public void setLevel(int par)
    {
        level = par;
    }

    public void LoadScene(int level)
    {
        Application.LoadLevel(level);
    }



    public void RestartScene()
    {

        Time.timeScale = 0;
        Application.LoadLevel(Application.loadedLevelName);
        Time.timeScale = 1;
    }



    public void CloseApp()
    {
        Application.Quit();
    }
}
