/*
 * Replaces ordinary spaces in a Text with non-breaking spaces whenever it is redrawn, so lines
 * never wrap at those spaces.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Text))]
public class NonBreakingSpaceTextComponent : MonoBehaviour {

    public static readonly string no_breaking_space = "\u00A0";

    protected Text mytext;

    void Start(){
        mytext = GetComponent<Text>();

        mytext.RegisterDirtyVerticesCallback(SetMyText);
    }

    public void SetMyText() {
        // The check stops the re-dirty caused by setting text from repeating the replace.
        if (mytext.text.Contains(" ")){
            mytext.text = mytext.text.Replace(" ", no_breaking_space);
        }
    }
}
