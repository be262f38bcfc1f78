/*
 * Loads the cutscene scene by name when its public method is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.UI;

public class CutsceneManager : MonoBehaviour
{
    public void LoadSpongebobVideo()
    {
        SceneManager.LoadScene("SpongebobCutscene");
    }
}
