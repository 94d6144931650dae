/*
 * Runs a one-time, step-by-step tutorial on the ship profile screen. Each stage turns on its
 * arrows, moves them under the message box and shows a localized "tutorial/" message. NextStage
 * hides the current arrows and advances, and closes the box after the last stage. OnEnable hides
 * everything; from the second enable on, it checks a PlayerPrefs flag, and if the flag is unset it
 * sets it and starts the tutorial 0.3 seconds later. firstShowed is static and never reset, so the
 * check runs at most once per run of the app.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipProfileTutorial : SingletonObject<ShipProfileTutorial>
{
    [System.Serializable]
    public class Stage
    {
        public GameObject[] Arrows;
        public string message;
    }

    public GameObject messagebox;
    public Text messageText;
    public Stage[] stages;
    private int currentStage = 0;

    private int shown = 0;
    static bool firstShowed = false;

    void OnEnable()
    {
        messagebox.SwitchActive(false);
        foreach (var s in stages)
        {
            foreach (var a in s.Arrows)
            {
                a.SwitchActive(false);
            }
        }
        // The first enable only counts itself in shown, so the tutorial cannot start on the very
        // first showing.
        if (shown > 0 && !firstShowed)
        {
            firstShowed = PlayerPrefs.GetInt("ShipProfileTutorialShown", 0) == 1;
            if (firstShowed) return;
            firstShowed = true;
           PlayerPrefs.SetInt("ShipProfileTutorialShown", 1);
            this.Invoke(() =>
            {
                StartTutorial();
            }, 0.3f);
            return;
        }
        shown++;
    }

    public void StartTutorial()
    {
        if (stages.Length > 0)
        {
            currentStage = 0;
            messagebox.SwitchActive(true);
            ShowStage(currentStage);
        }
    }

    public void NextStage()
    {

        foreach (var a in stages[currentStage].Arrows)
        {
            a.SwitchActive(false);
        }
        if (currentStage < stages.Length - 1)
        {
            currentStage++;
            ShowStage(currentStage);

        }
        else
        {
            messagebox.SwitchActive(false);
        }
    }

    private void ShowStage(int stage)
    {
        foreach (var a in stages[stage].Arrows)
        {
            a.SwitchActive(true);
            // Arrows are moved under the message box and stay there after they are hidden.
            a.transform.SetParent(messagebox.transform);
        }
        messageText.text = I2.Loc.ScriptLocalization.Get("tutorial/" + stages[stage].message);
    }
}
