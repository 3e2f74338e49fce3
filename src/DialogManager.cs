/*
 * Modal yes/cancel dialog: callers set the title and content text, call Show to activate it, and
 * subscribe to onYes or onCancel. Either button hides the object, records the choice in result,
 * fires the matching event, then destroys the dialog, so each instance gives one answer.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour
{
    public Button YesButton;
    public Button CancelButton;
    public Text TitleText;
    public Text ContentText;

    public const int YES = 0;
    public const int CANCEL = 1;

    /// <summary>
    /// -1 means no button has been pressed yet, and Result returns it until a click sets YES or
    /// CANCEL.
    /// </summary>
    public int result = -1;

    void Start()
    {
        CancelButton.onClick.AddListener(delegate
        {
            gameObject.SetActive(false);
            result = CANCEL;
            onCancel.Invoke();
            Destroy(gameObject);
        });

        YesButton.onClick.AddListener(delegate
        {
            gameObject.SetActive(false);
            result = YES;
            onYes.Invoke();
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Both events are created by field initializers, so the click handlers can call Invoke without
    /// a null check.
    /// </summary>
    public UnityEngine.Events.UnityEvent onYes = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent onCancel = new UnityEngine.Events.UnityEvent();

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Title(string title)
    {
        TitleText.text = title;
    }

    public void Content(string content)
    {
        ContentText.text = content;
    }

    public int Result()
    {
        return result;
    }
}
