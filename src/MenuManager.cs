/*
 * Loops a background clip from start. Its handlers load the next scene in build order or the menu
 * scene, quit the application, or raise the lobby event.
 */
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MenuManager : MonoBehaviour
{
    public float delay = 5f;
    public AudioClip loopAudioClip;
    private AudioSource audioSource;
    [SerializeField] private GameEvent _createOrJoinLobbyEvent;

    void Start()
    {
        // The AudioSource is added at runtime, so none needs to exist on the object beforehand.
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = loopAudioClip;
        audioSource.loop = true;
        audioSource.Play();
    }

    public void Play()
    {
        audioSource.Stop();
        // Loads the scene after the current one in build order, so build index 0 leads to index 1.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        Debug.Log("Start the game already!");
    }

    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MenuScreen");
    }
    public void Quit()
    {
        Application.Quit();
        Debug.Log("Player has quit the game.");
    }

    public void RaiseCreateOrJoinLobbyEvent() {
        _createOrJoinLobbyEvent.Raise();
    }
    
    
}
