/*
 * Hides the system setup panel at start and lets its button toggle it open and closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelHandler : MonoBehaviour
{
    public GameObject MenuPanel;

    public GameObject SystemSetupPanel;

    public GameObject InfoPanel;

    public Button SystemSetupButton;

    public Button InfoButton;

    void Start()
    {
        MenuPanelsSetActive(false);

        SystemSetupButton.onClick.AddListener(delegate ()
        {

            if (SystemSetupPanel.activeSelf)
                SystemSetupPanel.SetActive(false);
            else
            {
                // Resets the panel group to hidden before showing this one; MenuPanelsSetActive
                // only touches SystemSetupPanel.
                MenuPanelsSetActive(false);

                SystemSetupPanel.SetActive(true);
            }
        });
    }


    void MenuPanelsSetActive(bool active)
    {
        SystemSetupPanel.SetActive(active);
    }

}
