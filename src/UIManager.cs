/*
 * Drives the HUD. It tints the panel from a cycle of five colours and shows the round number
 * counted from one. It also hides the three boost icons one at a time.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Color GreenTint;
    public Color BlueTint;
    public Color YellowTint;
    public Color RedTint;
    public Color PurpleTint;

    public TMP_Text RoundText;

    public IntVariable RoundCounter;
    [SerializeField] private Image _boost1;
    [SerializeField] private Image _boost2;
    [SerializeField] private Image _boost3;
    private List<Image> _boosts;
    public Image UIPanel;

    private List<Color> _gameTintList;
    private int _gameTintIndex;
    private void Start()
    {
        _gameTintIndex = 0;
        _gameTintList = new List<Color>
        {
            GreenTint, BlueTint, YellowTint, RedTint,PurpleTint
        };
        UIPanel.color = _gameTintList[0];
        RoundText.text = "Round: " + 1;

        InitializeBoosts();
    }

    public void ChangeGameTint()
    {
        // Wraps to the first tint after the last, so with five tints index 4 advances to 0.
        _gameTintIndex++;
        if (_gameTintIndex >= _gameTintList.Count)
        {
            _gameTintIndex = 0;
        }
        UIPanel.color = _gameTintList[_gameTintIndex];
    }
    public void UpdateRoundCounterUI()
    {
        // RoundCounter counts from zero, so a value of 0 displays Round: 1.
        RoundText.text = $"Round: {RoundCounter.Value + 1}";
    }

    private void InitializeBoosts()
    {
        _boost1.enabled = true;
        _boost2.enabled = true;
        _boost3.enabled = true;
    }

    public void HandleBoost()
    {
        // Hides icons from the third down to the first. Once all are hidden, further calls keep
        // disabling the first.
        if (_boost3.enabled == true)
        {
            _boost3.enabled = false;
        }
        else if (_boost2.enabled == true)
        {
            _boost2.enabled = false;
        }
        else
        {
            _boost1.enabled = false;
        }
    }
}
