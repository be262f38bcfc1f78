/*
 * Counts player deaths in a shared counter and raises the lost event when deaths reach the total.
 */
using UnityEngine;

public class UnitManager : MonoBehaviour
{
    [SerializeField] private IntVariable _playerDeaths;
    [SerializeField] private IntVariable _totalPlayers;
    [SerializeField] private GameEvent _lostEvent;

    public void IncrementPlayerDeaths() {
        _playerDeaths.Value++;
        Debug.Log("Incremented Player Deaths: " + _playerDeaths.Value);
    }

    public void CheckSurvivingPlayers() {
        Debug.Log("Checking Surviving players: " + _playerDeaths.Value + "/" + _totalPlayers.Value);
        // Uses >=, so with 2 players the second death triggers the loss. A total of 0 triggers it
        // on any check.
        if(_playerDeaths.Value >= _totalPlayers.Value) {
            _lostEvent.Raise();
        }

    }
}
