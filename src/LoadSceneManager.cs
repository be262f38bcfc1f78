/*
 * Loads the main menu scene by name when called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneManager : MonoBehaviour
{
    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MenuScreen");
    }
}
