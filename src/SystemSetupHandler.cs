/*
 * Binds the settings panel to sections Options, Sphere and Params of the ini file supplied by
 * IniFileHandler. Start first reconciles each setting: a stored value is pushed into its widget,
 * while a missing key is filled from the widget's current value and the file is saved once at the
 * end if any key was added. It then applies the settings that drive scene objects and registers
 * listeners that write each later change back to the file and save it immediately.
 */
using SharpConfig;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SystemSetupHandler : MonoBehaviour
{
    public static float distDynamicMin = 0.5f;
    public string CONFIG_PATH;
    Configuration iniFile;

    public Slider BoldSizeSlider;
    public Slider HaloScaleSlider;
    public Slider ColorScaleSlider;
    public Toggle FrameStatusToggle;
    public Toggle RangeStatusToggle;
    public Toggle QuadLabelToggle;
    public Toggle GridToggle;
    public Toggle PlayToggle;
    public Toggle PosStatusToggle;
    public Toggle PosRangeToggle;
    public Toggle StageToggle;
    public GameObject PlayPanel;
    public GameObject ScrollPanel;
    public GameObject RangeCube;
    public Slider PointLightSlider;
    public Slider BrightnessSlider;
    public Dropdown LanguageSelectDropdown;
    public InputField CollisionDistInputField;
    public GameObject Stage;
    public GameObject Plane;


    // Use this for initialization
    void Start()
    {
        // Set whenever a key had to be added, so the file is written once after all keys are
        // checked instead of once per key.
        bool hasChanged = false;
        iniFile = IniFileHandler.GetIniFile();
        CONFIG_PATH = IniFileHandler.CONFIG_PATH;
        // Each block follows one rule: a stored value wins over the widget; with no stored value
        // the widget's inspector value becomes the default, e.g. a fresh file receives
        // LanguageSelect as the dropdown's current index.
        if (iniFile["Options"].Contains("LanguageSelect"))
        {
            // Widgets are set before any listener below is added, so loading values does not
            // trigger saves from this class.
            LanguageSelectDropdown.value= iniFile["Options"]["LanguageSelect"].IntValue;
        }
        else
        {
            // The widget's value is written under the missing key and hasChanged records that the
            // file now differs from disk.
            iniFile["Options"]["LanguageSelect"].IntValue = LanguageSelectDropdown.value;
            hasChanged = true;
        }

        if (iniFile["Options"].Contains("FrameStatus"))
        {
            FrameStatusToggle.isOn = iniFile["Options"]["FrameStatus"].BoolValue;
        }
        else
        {
            iniFile["Options"]["FrameStatus"].BoolValue = FrameStatusToggle.isOn;
            hasChanged = true;
        }

        if (iniFile["Options"].Contains("RangeStatus"))
        {
            RangeStatusToggle.isOn = iniFile["Options"]["RangeStatus"].BoolValue;
        }
        else
        {
            iniFile["Options"]["RangeStatus"].BoolValue = RangeStatusToggle.isOn;
            hasChanged = true;
        }

        if (iniFile["Options"].Contains("QuadLabel"))
        {
            QuadLabelToggle.isOn = iniFile["Options"]["QuadLabel"].BoolValue;
        }
        else
        {
            iniFile["Options"]["QuadLabel"].BoolValue = QuadLabelToggle.isOn;
            hasChanged = true;
        }

        if (iniFile["Options"].Contains("Grid"))
        {
            GridToggle.isOn = iniFile["Options"]["Grid"].BoolValue;
        }
        else
        {
            iniFile["Options"]["Grid"].BoolValue = GridToggle.isOn;
            hasChanged = true;
        }

        if (iniFile["Options"].Contains("Play"))
        {
            PlayToggle.isOn = iniFile["Options"]["Play"].BoolValue;
        }
        else
        {
            iniFile["Options"]["Play"].BoolValue = PlayToggle.isOn;
            hasChanged = true;
        }

        if (iniFile["Options"].Contains("PosStatus"))
        {
            PosStatusToggle.isOn = iniFile["Options"]["PosStatus"].BoolValue;
        }
        else
        {
            iniFile["Options"]["PosStatus"].BoolValue = PosStatusToggle.isOn;
            hasChanged = true;
        }

        // Slider settings live in the Sphere section and are read and written as floats.
        if (iniFile["Sphere"].Contains("BoldSize"))
        {
            BoldSizeSlider.value = iniFile["Sphere"]["BoldSize"].FloatValue;
        }
        else
        {
            iniFile["Sphere"]["BoldSize"].FloatValue = BoldSizeSlider.value;
            hasChanged = true;
        }

        if (iniFile["Sphere"].Contains("HaloScale"))
        {
            HaloScaleSlider.value = iniFile["Sphere"]["HaloScale"].FloatValue;
        }
        else
        {
            iniFile["Sphere"]["HaloScale"].FloatValue = HaloScaleSlider.value;
            hasChanged = true;
        }

        if (iniFile["Sphere"].Contains("ColorScale"))
        {
            ColorScaleSlider.value = iniFile["Sphere"]["ColorScale"].FloatValue;
        }
        else
        {
            iniFile["Sphere"]["ColorScale"].FloatValue = ColorScaleSlider.value;
            hasChanged = true;
        }

        if (iniFile["Sphere"].Contains("PointLight"))
        {
            PointLightSlider.value = iniFile["Sphere"]["PointLight"].FloatValue;
        }
        else
        {
            iniFile["Sphere"]["PointLight"].FloatValue = PointLightSlider.value;
            hasChanged = true;

        }
        if (iniFile["Sphere"].Contains("Brightness"))
        {
            BrightnessSlider.value = iniFile["Sphere"]["Brightness"].FloatValue;
        }
        else
        {
            iniFile["Sphere"]["Brightness"].FloatValue = BrightnessSlider.value;
            hasChanged = true;
        }
        // CollisionDist is shown as text; a stored value is formatted with float.ToString.
        if (iniFile["Params"].Contains("CollisionDist"))
        {
            CollisionDistInputField.text= iniFile["Params"]["CollisionDist"].FloatValue.ToString();
        }
        else
        {
            // With no stored value and an empty field the default is 50, which is parsed and
            // stored, e.g. a fresh file gets CollisionDist = 50.
            if (CollisionDistInputField.text == "")
                CollisionDistInputField.text = 50.ToString();
            iniFile["Params"]["CollisionDist"].FloatValue = float.Parse(CollisionDistInputField.text);
            hasChanged = true;
        }
        if (iniFile["Options"].Contains("PosRange"))
        {
            PosRangeToggle.isOn = iniFile["Options"]["PosRange"].BoolValue;
        }
        else
        {
            iniFile["Options"]["PosRange"].BoolValue = PosRangeToggle.isOn;
            hasChanged = true;
        }
        if (iniFile["Options"].Contains("Stage"))
        {
            StageToggle.isOn = iniFile["Options"]["Stage"].BoolValue;
        }
        else
        {
            iniFile["Options"]["Stage"].BoolValue = StageToggle.isOn;
            hasChanged = true;
        }

        // Stage and Plane are exclusive: exactly one of them is active, chosen by the Stage
        // toggle; the same choice is made again in its listener.
        if(StageToggle.isOn)
        {
            Stage.SetActive(true);
            Plane.SetActive(false);
        }
        else
        {
            Stage.SetActive(false);
            Plane.SetActive(true);
        }
        // Only the static code is set here, 0 to "Eng" and 1 to "Chn"; other indexes leave
        // LanguageManager.Lang as it was, and no texts are reloaded by this switch.
        switch (LanguageSelectDropdown.value)
        {
            case 0:
                LanguageManager.Lang = "Eng";
                break;
            case 1:
                LanguageManager.Lang = "Chn";
                break;
        }
            
        if (hasChanged)
        {
            IniFileHandler.SaveIniFile();
        }

        // Panel visibility follows the loaded toggle values; later changes are applied by the
        // matching listeners.
        PlayPanel.SetActive(PlayToggle.isOn);
        ScrollPanel.SetActive(PosStatusToggle.isOn);
        RangeCube.SetActive(PosRangeToggle.isOn);

        // From here on each widget writes its value into the same section and key it was loaded
        // from and saves the whole file, so a setting survives a restart.
        FrameStatusToggle.onValueChanged.AddListener(delegate (bool change)
        {
            // The listener reads the toggle itself rather than the change argument; both hold the
            // new state.
            iniFile["Options"]["FrameStatus"].BoolValue = FrameStatusToggle.isOn;
            IniFileHandler.SaveIniFile();
        });

        RangeStatusToggle.onValueChanged.AddListener(delegate (bool change)
        {
            iniFile["Options"]["RangeStatus"].BoolValue = RangeStatusToggle.isOn;
            IniFileHandler.SaveIniFile();

        });

        QuadLabelToggle.onValueChanged.AddListener(delegate (bool change)
        {
            iniFile["Options"]["QuadLabel"].BoolValue = QuadLabelToggle.isOn;
            IniFileHandler.SaveIniFile();
        });

        GridToggle.onValueChanged.AddListener(delegate (bool change)
        {
            iniFile["Options"]["Grid"].BoolValue = GridToggle.isOn;
            IniFileHandler.SaveIniFile();
        });

        // The Play, PosStatus and PosRange listeners also show or hide their panel or cube before
        // saving.
        PlayToggle.onValueChanged.AddListener(delegate (bool change)
        {
            PlayPanel.SetActive(PlayToggle.isOn);

            iniFile["Options"]["Play"].BoolValue = PlayToggle.isOn;
            IniFileHandler.SaveIniFile();
        });

        PosStatusToggle.onValueChanged.AddListener(delegate (bool change)
        {
            ScrollPanel.SetActive(PosStatusToggle.isOn);
            iniFile["Options"]["PosStatus"].BoolValue = PosStatusToggle.isOn;
            IniFileHandler.SaveIniFile();
        });

        PosRangeToggle.onValueChanged.AddListener(delegate (bool change)
        {
            RangeCube.SetActive(PosRangeToggle.isOn);
            iniFile["Options"]["PosRange"].BoolValue = PosRangeToggle.isOn;
            IniFileHandler.SaveIniFile();
        });

        // Stores the value first and then swaps Stage and Plane, matching the start-up rule.
        StageToggle.onValueChanged.AddListener(delegate (bool change)
        {

            iniFile["Options"]["Stage"].BoolValue = StageToggle.isOn;
            if (StageToggle.isOn)
            {
                Stage.SetActive(true);
                Plane.SetActive(false);
            }
            else
            {
                Stage.SetActive(false);
                Plane.SetActive(true);
            }

            
            IniFileHandler.SaveIniFile();
        });

        // Slider listeners run on every value change, so dragging a slider saves the file at each
        // step.
        BoldSizeSlider.onValueChanged.AddListener(delegate (float value)
        {
            iniFile["Sphere"]["BoldSize"].FloatValue = BoldSizeSlider.value;
            IniFileHandler.SaveIniFile();
        });

        HaloScaleSlider.onValueChanged.AddListener(delegate (float value)
        {
            iniFile["Sphere"]["HaloScale"].FloatValue = HaloScaleSlider.value;
            IniFileHandler.SaveIniFile();
        });

        ColorScaleSlider.onValueChanged.AddListener(delegate (float value)
        {
            iniFile["Sphere"]["ColorScale"].FloatValue = ColorScaleSlider.value;
            IniFileHandler.SaveIniFile();
        });

        PointLightSlider.onValueChanged.AddListener(delegate (float value)
        {
            iniFile["Sphere"]["PointLight"].FloatValue = PointLightSlider.value;
            IniFileHandler.SaveIniFile();
        });

        BrightnessSlider.onValueChanged.AddListener(delegate (float value)
        {
            iniFile["Sphere"]["Brightness"].FloatValue = BrightnessSlider.value;
            IniFileHandler.SaveIniFile();
        });

        // onEndEdit fires when editing finishes, not on each keystroke, so the distance is saved
        // once per edit.
        CollisionDistInputField.onEndEdit.AddListener(delegate (string value)
        {
            float dist;
            // Text that does not parse as a float is ignored, so the file keeps the last valid
            // distance, e.g. "abc" leaves 50 in place.
            if (float.TryParse(CollisionDistInputField.text, out dist))
            {
                iniFile["Params"]["CollisionDist"].FloatValue = dist;
                IniFileHandler.SaveIniFile();
            }
        });


        // Stores the new index, which Start reads back into the dropdown next time.
        LanguageSelectDropdown.onValueChanged.AddListener(delegate (int value)
        {
            iniFile["Options"]["LanguageSelect"].IntValue = LanguageSelectDropdown.value;
            IniFileHandler.SaveIniFile();
        });
    }
}
