using UnityEngine;
using UnityEngine.UI; // Need UnityEngine.UI namespace to use 2D UI elements.
using UnityEngine.Video;// Need UnityEngine.Video namespace to play video in Unity.

/// <summary>
/// Shows the video player's texture on a UI raw image and starts playback.
/// </summary>
public class VideoPlayerUI : MonoBehaviour
{
    // video player
    public VideoPlayer videoPlayer;
     
    // Raw image
    public RawImage rawImage;
    void Start()
    {
 
        // Automatically play video when playing current scene; the texture exists once it is prepared.
        rawImage.texture = videoPlayer.texture;
        videoPlayer.prepareCompleted += source => rawImage.texture = source.texture;
        videoPlayer.Play();
    }
}
