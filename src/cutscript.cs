/*
 * Waits five seconds of scaled game time after starting, then loads the lose screen scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class cutscript : MonoBehaviour
{
    void Start()
    {
       StartCoroutine(LoadSceneAfterDelay());
    }
    IEnumerator LoadSceneAfterDelay()
    {
        yield return new WaitForSeconds(5);

        SceneManager.LoadScene("LoseScreen");
    }

    void Update()
    {
        
    }
}
