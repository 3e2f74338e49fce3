/*
 * Loads a JSON dance step whose x, y and z arrays are indexed [drone, frame], spawns one drone
 * copy per row under this panel, and moves every drone each Update to the frame reached at 30
 * frames per elapsed second. The count, frame, load flag and drone list are static, so other
 * classes read them without a reference.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 舞步：每架无人机每帧的位置，[无人机, 帧]，每秒30帧
/// </summary>
public class DanceStep
{
    public float[,] x;
    public float[,] y;
    public float[,] z;
}

/// <summary>
/// 无人机表演播放器：按舞步每秒30帧移动无人机
/// </summary>
public class FyloPlayer : BasePanel
{
    public static FyloPlayer Instance;
    public static DanceStep dancestep = new DanceStep();
    public static int totals;
    public static int frame;
    public static bool load;
    public static int selected;
    public static List<GameObject> sphereList = new List<GameObject>();

    [SerializeField] private GameObject dronePrefab;
    private string dancestepJson;
    private float playTime;
    private int updatesSinceLoad;

    void Awake()
    {
        Instance = this;
    }

    public void LoadDancestep(string json)
    {
        dancestep = JsonConvert.DeserializeObject<DanceStep>(json);
        dancestepJson = json;
        foreach (GameObject drone in sphereList)
        {
            Destroy(drone);
        }
        sphereList.Clear();

        // The drone count comes from x's first dimension; y and z are indexed with the same
        // bounds.
        totals = dancestep.x.GetLength(0);
        for (int i = 0; i < totals; i++)
        {
            GameObject drone = Instantiate(dronePrefab, transform);
            drone.name = "drone" + i;
            drone.transform.Find("Sphere").gameObject.SetActive(false);
            sphereList.Add(drone);
        }
        frame = 0;
        playTime = 0;
        selected = 0;
        // 先置false，本面板的Update过两帧后再置true，PositionListHandler才会把每次加载都当作新加载
        load = false;
        updatesSinceLoad = 0;
        MoveDrones();
    }

    public void ReLoadDancesteBase()
    {
        if (dancestepJson != null)
        {
            LoadDancestep(dancestepJson);
        }
    }

    void Update()
    {
        if (!load)
        {
            // With json loaded and updatesSinceLoad reset to 0, the first Update raises it to 1
            // and returns; the second reaches 2, sets load and starts advancing.
            if (dancestepJson == null || ++updatesSinceLoad < 2)
            {
                return;
            }
            load = true;
        }
        playTime += Time.deltaTime;
        // 播放到最后一帧后停在最后一帧
        frame = Math.Min((int)(playTime * 30), dancestep.x.GetLength(1) - 1);
        MoveDrones();
    }

    void MoveDrones()
    {
        for (int i = 0; i < totals; i++)
        {
            sphereList[i].transform.position = new Vector3(dancestep.x[i, frame], dancestep.y[i, frame], dancestep.z[i, frame]);
        }
    }
}
