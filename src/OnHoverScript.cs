/*
 * Adds a non-looping AudioSource at start, then plays the clip each time the pointer enters this
 * UI element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnHoverScript : MonoBehaviour, IPointerEnterHandler
{
    public AudioClip Clip;
    private AudioSource _audioSource;

    void Start()
    {
        _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.clip = Clip;
        _audioSource.loop = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _audioSource.Play();

    }
    

}
