/*
 * Lets the player page through the parts of one type. It shows the part's sprite, name and a lock
 * icon, and saves the shown part as that type's selection. The start button is interactable only
 * while no selector shows a locked part.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MaskSelector : MonoBehaviour
{
    /// <summary>
    /// Shared by all selectors: the number that currently show a locked part.
    /// </summary>
    private static int lockedComponents = 0;
    public MaskComponent.Type type;
    public Image componentImage;
    public Image lockImage;
    public TMP_Text text;
    public Button startButton;
    private int selection = 0;
    private int maxSelection;
    private int selectionLocked;

    void Start() {
        // Index of the last part; Next(0) then shows part 0 and adds it to the count.
        maxSelection = MaskManager.Instance.components[type].Count-1;
        Next(0);
    }

    public void Next(int step) {
        // The selection is clamped to the ends rather than wrapping; for example, step -1 at index
        // 0 stays at 0.
        selection += step;
        if (selection < 0)
            selection = 0;
        if (selection > maxSelection)
            selection = maxSelection;
        var maskComponent = MaskManager.Instance.components[type][selection];
        var locked = maskComponent.unlocked ? 0 : 1;
        // Adds only this selector's change. For example, moving from an unlocked part to a locked
        // one adds 1 - 0 = 1, and moving back subtracts 1.
        lockedComponents += locked - selectionLocked;
        selectionLocked = locked;
        startButton.interactable = lockedComponents == 0;
        componentImage.sprite = maskComponent.sprite;
        lockImage.enabled = !maskComponent.unlocked;
        text.text = maskComponent.name;
        PlayerPrefs.SetString("selected" + type, maskComponent.name);
    }
}
