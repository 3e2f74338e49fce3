/*
 * Keeps a scrolling list of the positions of every point in FyloPlayer, one row per point. Update
 * watches FyloPlayer.load and rebuilds the rows when loading finishes; while the position toggle
 * is on, it rewrites each row from the current frame. Clicking a row flips that point's selection
 * in FyloPlayer.sphereList and updates the selected count.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PositionListHandler : MonoBehaviour
{
    public GameObject PosListItemPrefab;
    public GameObject PosScrollList;

    public RectTransform scrollRect;
    public GameObject Handle;
    public Toggle PositionStatusToggle;
    public Text TotalText;
    private bool isScrollRect;
    bool[] sphereIsOn = new bool[0];

    char spaceCode = ' ';

    protected Button[] BtnArr;
    public bool load = false;
    void Start()
    {

    }

    void CreatePosListPrefab()
    {
        //先删除
        foreach (Transform transform in PosScrollList.transform)
        {
            Destroy(transform.gameObject);
        }

        // Each row is named by its index; Update finds its text by that name and
        // HandlerNotification parses it back.
        for (int i = 0; i < FyloPlayer.totals; i++)
        {
            var item = GameObject.Instantiate(PosListItemPrefab);
            item.name = i.ToString();
            item.transform.SetParent(PosScrollList.transform, false);
        }

        BtnArr = PosScrollList.transform.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < BtnArr.Length; i++)
        {
            Transform target = BtnArr[i].transform;

            BtnArr[i].onClick.AddListener(delegate ()
            {
                HandlerNotification(target);

            });
        }
    }

    void Update()
    {
        // Acts only on a change of FyloPlayer.load; rows are rebuilt when it turns true and left
        // as they are when it turns false.
        if (load != FyloPlayer.load)
        {
            if (FyloPlayer.load)
            {
                CreatePosListPrefab();
            }
            load = FyloPlayer.load;
        }
        else
        {
            if (PositionStatusToggle.isOn&& load)
            {
                // While the player object is inactive the frame returns before updating rows or
                // the scroll handle.
                if (!FyloPlayer.Instance.gameObject.activeSelf)
                    return;
                else
                {
                    string x, y, z;
                    for (int i = 0; i < FyloPlayer.totals; i++)
                    {
                        // Coordinates are scaled by 100 and truncated toward zero, e.g. 1.238
                        // becomes "123" and -0.5 becomes "-50".
                        x = ((int)(FyloPlayer.dancestep.x[i, FyloPlayer.frame] * 100f)).ToString();
                        y = ((int)(FyloPlayer.dancestep.y[i, FyloPlayer.frame] * 100f)).ToString();
                        z = ((int)(FyloPlayer.dancestep.z[i, FyloPlayer.frame] * 100f)).ToString();
                        if (FyloPlayer.sphereList[i].GetComponent<Toggle>().isOn)
                        {
                            // Index is padded to width 3 and each coordinate to width 5, so point
                            // 7 at 123, -50, 0 reads "  7   123   -50     0"; selected points get
                            // TextMeshPro red color tags.
                            GameObject.Find(i + "/Text").GetComponent<TMP_Text>().text =
                                "<color=red>"+i.ToString("0").PadLeft(3, spaceCode) + spaceCode +
                                 x.PadLeft(5, spaceCode) + spaceCode +
                                 y.PadLeft(5, spaceCode) + spaceCode +
                                 z.PadLeft(5, spaceCode) + "</color>";
                        }
                        else
                            GameObject.Find(i + "/Text").GetComponent<TMP_Text>().text =
                                i.ToString("0").PadLeft(3, spaceCode) + spaceCode +
                                 x.PadLeft(5, spaceCode) + spaceCode +
                                 y.PadLeft(5, spaceCode) + spaceCode +
                                 z.PadLeft(5, spaceCode);
                    }

                }

                // The scroll handle is shown only while the mouse is inside scrollRect.
                isScrollRect = RectTransformUtility.RectangleContainsScreenPoint(scrollRect, Input.mousePosition);

                if (isScrollRect)
                {
                    Handle.SetActive(true);
                }
                else
                    Handle.SetActive(false);

            }
        }



    }

    //单选逻辑
    void HandlerNotification(Transform target)
    {
        // Growing by totals keeps index i in range; the stored flag is overwritten from the toggle
        // just below.
        Array.Resize(ref sphereIsOn, sphereIsOn.Length + FyloPlayer.totals);
        // The button's parent is the row, whose name is the point index.
        int i = int.Parse(target.parent.name);
        sphereIsOn[i] = FyloPlayer.sphereList[i].GetComponent<Toggle>().isOn;

        // The toggle's current state is inverted: a selected point becomes unselected and its
        // sphere hidden, and the other way round.
        sphereIsOn[i] = !sphereIsOn[i];
        var sphere = FyloPlayer.sphereList[i].transform.Find("Sphere");
        if (sphereIsOn[i])
        {
            FyloPlayer.selected++;
            FyloPlayer.sphereList[i].GetComponent<Toggle>().isOn = true;
            sphere.gameObject.SetActive(true);
        }
        else
        {
            FyloPlayer.selected--;
            FyloPlayer.sphereList[i].GetComponent<Toggle>().isOn = false;
            sphere.gameObject.SetActive(false);
        }
        // Shows total and selected counts, e.g. "20[3]".
        TotalText.text = FyloPlayer.totals + "[" + FyloPlayer.selected + "]";
    }

}
