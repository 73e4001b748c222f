/*
 * Turns the children of its game object into a single-choice group. Awake attaches a RadioButton
 * to each child and wires each child's Button click to select that child's index. Selecting
 * recolours every button to defaultColor, then the chosen one to selectedColor, and then raises
 * onSelectedItemChanged. An initial selectedItem within range is applied at the end of Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioGroup : MonoBehaviour {
    public delegate void SelectedItemChangedDelegate(int index);

    public SelectedItemChangedDelegate onSelectedItemChanged;
    public Color defaultColor = Color.grey;
    public Color selectedColor = Color.white;

    [Space]
    public int selectedItem = -1;

    private RadioButton[] radioButtons = new RadioButton[0];

    public class RadioButton : MonoBehaviour
    {
        private Button button;
        private Image image;

        private void Awake()
        {
            button = GetComponent<Button>();
            image = GetComponent<Image>();
        }

        /// <summary>
        /// Does nothing when the child has no Image.
        /// </summary>
        public void SetColor(Color color)
        {
            if (image)
            {
                image.color = color;
            }
        }
    }

    private void Awake()
    {
        radioButtons = new RadioButton[transform.childCount];
        for (int i = 0; i < transform.childCount; ++i)
        {
            // Copies the loop variable so that each click lambda captures its own index; a for
            // loop shares one variable across all iterations.
            int index = i;
            Transform child = transform.GetChild(i);

            // On an active object, AddComponent runs the RadioButton's Awake at once, so its
            // Button and Image are cached before any selection.
            radioButtons[index] = child.gameObject.AddComponent<RadioButton>();

            // Children without a Button still get a RadioButton and are recoloured, but only
            // SelectItem can select them.
            Button button = child.gameObject.GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(() =>
                {
                    OnSelectedItemChanged(index);
                } );
            }
        }

        // -1 means no initial selection; any other value outside the range is ignored too.
        if (selectedItem != -1 && selectedItem >= 0 && selectedItem < radioButtons.Length)
        {
            OnSelectedItemChanged(selectedItem);
        }
    }

    private void OnSelectedItemChanged(int index)
    {
        foreach (RadioButton radioButton in radioButtons)
        {
            radioButton.SetColor(defaultColor);
        }

        // Has no range check of its own; callers must pass an index below the child count.
        radioButtons[index].SetColor(selectedColor);

        if (onSelectedItemChanged != null) {
            onSelectedItemChanged(index);
        }
    }

    public void SelectItem(int index)
    {
        if(index >= 0 && index < radioButtons.Length)
        {
            OnSelectedItemChanged(index);
        }
    }
}
