/*
 * Holds the UI elements of one player slot in the room panel. PUNMenu fills it from a player's
 * properties and resets it through Clear when the room is redrawn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerInfoHolder : MonoBehaviour
{
    public GameObject mainPanel;

    public GameObject placeholderObject;

    [Space]
    public Image CarIcon;

    public Text NameText;

    public Image ratingStar;

    public Text levelText;

    public Text wins;

    public Text looses;

    public Text winLooseRate;

    public GameObject readyObject;

    public void Clear()
    {
        // The placeholder swap happens only when both objects exist, so the slot is never left
        // with neither shown.
        if (placeholderObject && mainPanel)
        {
            placeholderObject.SetActive(true);
            mainPanel.SetActive(false);
        }

        if (CarIcon)
            CarIcon.sprite = null;

        if (NameText)
            NameText.text = string.Empty;

        if (levelText)
            levelText.text = "0";

        if (wins)
            wins.text = "0";

        if (looses)
            looses.text = "0";

        if (winLooseRate)
            winLooseRate.text = "0.0";

        // Hiding the ready indicator also matters for the master's start button, which reads this
        // object's active state.
        if (readyObject)
            readyObject.SetActive(false);
    }
}
