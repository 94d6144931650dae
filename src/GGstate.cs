/*
 * Sets a font size on an assigned button label, or on the Text of this object, from a level
 * number.
 */
using UnityEngine;
using UnityEngine.UI;

public class GGstate : MonoBehaviour {
    public Text ButtonText;
    public void setState (int state) {

        switch(state)
        {
            case 1:
                ButtonText.fontSize = 30;
                break;

            case 2:
                ButtonText.fontSize = 35;
                break;

            case 3:
                ButtonText.fontSize = 40;
                break;
            default:
                // Any other value, such as 0 or a negative number, falls back to the smallest size
                // of 25.
                ButtonText.fontSize = 25;
                break;
        }

    }
    public void setIconState(int state)
    {

        Text Icon = this.GetComponent<Text>();

        switch (state)
        {
            case 1:
                Icon.fontSize = 20;
                break;

            case 2:
                Icon.fontSize = 25;
                break;

            case 3:
                Icon.fontSize = 30;
                break;
            default:
                // Level 1 and the fallback share 20, so the sizes are 20, 25 and 30 for levels 1
                // to 3.
                Icon.fontSize = 20;
                break;
        }

    }

}
