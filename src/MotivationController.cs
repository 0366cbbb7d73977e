/*
 * Tracks a streak of perfect lines from incoming signals. Every Period-th perfect line in a row,
 * it shows the next motivation string on a text label and tweens the label's scale and color. A
 * non-perfect line resets the streak. Registration with ProcessingSignals is added on enable and
 * removed on disable.
 */
using DG.Tweening;
using Homebrew;
using System.Collections.Generic;
using TilesHop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MotivationController : MonoBehaviour, IReceive<SignalPerfectLine>, IReceive<SignalOnTube>
{
    public TextMeshProUGUI MotivationStringsText;
    [Space]
    public float MotivationStringsStartScale;
    public float MotivationStringsEndScale = 1.5f;
    public float MotivationStringsDuration = 1f;
    [Space]
    public Color StartColor = Color.white;
    public Color EndColor = Color.white;
    [Space]
    public int Period;
    [NaughtyAttributes.ReorderableList]
    public List<string> MotivationStrings;

    /// <summary>
    /// Length of the current run of perfect lines; any non-perfect signal sets it back to zero.
    /// </summary>
    private int perfectCounter;

    private void OnEnable()
    {
        ProcessingSignals.Default.Add(this);
        MotivationStringsText.text = string.Empty;
    }

    private void OnDisable()
    {
        ProcessingSignals.Default.Remove(this);
    }

    public void HandleSignal(SignalPerfectLine signal)
    {
        if (!signal.IsPerfect)
        {
            perfectCounter = 0;
            return;
        }

        ++perfectCounter;
        // Period must not be zero, or the modulo throws. With Period 5, the 5th hit shows index 0
        // and the 10th shows index 1.
        if (perfectCounter % Period == 0)
        {
            int index = perfectCounter / Period - 1;

            // Once the streak outgrows the list, later multiples show nothing until a non-perfect
            // line resets the count.
            if (index >= MotivationStrings.Count)
                return;

            ShowMotivationText(MotivationStrings[index]);
        }
    }

    private void ShowMotivationText(string text)
    {
        // Start scale and color are applied first so each showing tweens from them to the end
        // values.
        MotivationStringsText.transform.localScale = new Vector3(MotivationStringsStartScale, MotivationStringsStartScale, MotivationStringsStartScale);
        MotivationStringsText.color = StartColor;

        MotivationStringsText.text = text;

        MotivationStringsText.transform.DOScale(MotivationStringsEndScale, MotivationStringsDuration);
        // The label is emptied only when the color tween completes.
        MotivationStringsText.DOColor(EndColor, MotivationStringsDuration).OnComplete(() => MotivationStringsText.text = string.Empty);
    }

    public void HandleSignal(SignalOnTube signal)
    {
    }
}
