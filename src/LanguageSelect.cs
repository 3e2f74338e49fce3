/*
 * Turns a dropdown choice into a language switch: when the selected index changes, it maps the
 * index to a language code and asks LanguageManager to reload its texts and notify listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class LanguageSelect : MonoBehaviour {

    Dropdown dropdown;
    Text label;
    List<string> keys;
	// Use this for initialization
	void Start () {
        
        dropdown = GetComponentInChildren<Dropdown>();
        // Expects the dropdown to have a child named "Label" with a Text component.
        label = dropdown.transform.Find("Label").GetComponent<Text>();
        keys = new List<string>();
        for (int i = 0; i < dropdown.options.Count; i++)
        {
            keys.Add(dropdown.options[i].text);
        }
        dropdown.onValueChanged.AddListener(delegate (Int32 index)
        {
            SetLanguage(dropdown);
        });
        
    }


    public void SetLanguage(Dropdown dropdown)
    {
        int index = dropdown.value;
        // Index order must match the dropdown's options: 0 gives "Eng", 1 "Chn" and 2 "TChn"; any
        // other index changes nothing.
        switch (index)
        {
            case 0:
                LanguageState("Eng", index);
                LanguageManager.Lang = "Eng";
                break;
            case 1:
                LanguageState("Chn", index);
                LanguageManager.Lang = "Chn";
                break;
            case 2:
                LanguageState("TChn", index);
                LanguageManager.Lang = "TChn";
                break;
        }
        
    }
    
    public void LanguageState(string type,int index)
    {
        LanguageManager.Instance.LanguageState(type);
    }

}
