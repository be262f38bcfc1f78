/*
 * Moves the boss along an ellipse centred on the world origin, keeping its current height, while
 * spinning it about the vertical axis. It raises the death event whenever a Player enters its
 * trigger.
 */
using UnityEngine;

public class BossManager : MonoBehaviour
{
    public GameObject Boss;
    public GameObject Player;
    public GameEvent PlayerDeath;
    public float movementSpeed = 2f;
    public float xAmplitude = 3f;
    public float zAmplitude = 3f;
    private float rotationSpeed = 150f;
    private float time;

    void Update()
    {
        time += Time.deltaTime;
        // With the default speed 2 and both amplitudes 3, the path is a circle of radius 3 that
        // takes about 3.14 seconds per lap.
        float x = Mathf.Sin(time * movementSpeed) * xAmplitude;
        float z = Mathf.Cos(time * movementSpeed) * zAmplitude;
        transform.position = new Vector3(x, transform.position.y, z);
        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
    }
    
    void OnTriggerEnter(Collider other)
    {     
        if (other.CompareTag("Player"))
        {
        PlayerDeath.Raise();
        }
    }
}
