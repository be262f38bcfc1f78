/*
 * Handles the local player's click-to-move and boost input. A click on Ground sets a target and
 * briefly shows a marker there. Space spends one of the boosts stored in the shared PlayerData
 * asset for a timed speed multiplier. Each frame the player moves toward the target. On non-owners
 * the component is disabled, so only the owner's input drives movement.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerController : NetworkBehaviour
{
    public PlayerData playerData;
    public GameEvent Boost;
    public float delayToDestroyMarker = 0.5f;
    public GameObject targetMarkerPrefab;
    public IntVariable PlayerCount;
    private bool isMoving;
    private Vector3 targetPosition;
    private bool isBoosting;
    private float boostEndTime;
    private float _timeToDestroyMarker;

    public override void OnNetworkSpawn()
    {
        if(!IsOwner)
        {
            // Disable input etc.
            enabled = false;
        }
        base.OnNetworkSpawn();
        // This runs for every spawned player, owner or not, because disabling the component does
        // not stop this method. The shared count therefore tallies all players on this machine.
        PlayerCount.Value++;
    }

    void Start()
    {
        // Replaces the prefab reference with a scene instance, so later code moves and toggles
        // that single marker.
        targetMarkerPrefab = Instantiate(targetMarkerPrefab);
        targetMarkerPrefab.SetActive(false);
        playerData.boostCount = 3;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
            {
                if(hit.collider.CompareTag("Ground"))
                {
                    targetPosition = hit.point;
                    targetMarkerPrefab.transform.position = targetPosition + (Vector3.up * 0.1f);
                    targetMarkerPrefab.SetActive(true);
                    _timeToDestroyMarker = Time.time + delayToDestroyMarker;
                    targetPosition.y = transform.position.y; // only move on the xz plane
                    isMoving = true;
                }
            }
        }

        // Hides the marker once its delay has passed. With the default 0.5 seconds, a click at
        // time 10 hides it at 10.5.
        if(Time.time >= _timeToDestroyMarker)
        {
            targetMarkerPrefab.SetActive(false);
        }

        if (Input.GetKeyDown(KeyCode.Space) && !isBoosting && playerData.boostCount > 0)
        {
            playerData.boostCount--;
            isBoosting = true;
            boostEndTime = Time.time + playerData.boostDuration;
            Boost.Raise();
            GetComponent<TrailRenderer>().enabled = true; // Assuming there is a trail renderer attached for boost effect
        }

        if (isBoosting && Time.time >= boostEndTime)
        {
            isBoosting = false;
            GetComponent<TrailRenderer>().enabled = false;
        }
        
        if (isMoving)
        {
            float step = playerData.movementSpeed;
            if (isBoosting)
            {
                step *= playerData.boostMultiplier;
            }
            // MoveTowards never overshoots, so the equality check below is eventually met. While
            // boosting with multiplier 2, each step is doubled.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, step * Time.deltaTime);
            
            if (transform.position == targetPosition)
            {
                isMoving = false;
            }
        }
    }
}
