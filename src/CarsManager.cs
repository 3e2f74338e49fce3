/*
 * Spawns two cars from CarPrefab, at fixed positions with opposite headings, at random real-time
 * intervals.
 */
using UnityEngine;

public class CarsManager : MonoBehaviour
{
    public GameObject CarPrefab;
    [Range(10f, 100f)]
    public float intensity = 10f;

    float timeGate = 5f;
    float timeLast = 0f;

    void Start()
    {
        timeLast = Time.realtimeSinceStartup;
    }

    void Update()
    {
        // Real time since startup is used, so spawning ignores Time.timeScale; the first pair
        // appears after 5 seconds.
        if (Time.realtimeSinceStartup - timeLast > timeGate)
        {
            timeLast = Time.realtimeSinceStartup;
            // The next gap is drawn between 3 and 10 seconds, e.g. 4.2 means the next pair spawns
            // 4.2 s after this one.
            timeGate = Random.Range(3f, 10f);
            GameObject carLeftGo = GameObject.Instantiate(CarPrefab, transform);
            carLeftGo.transform.position = new Vector3(227, 0.545f, 74.13f);
            carLeftGo.transform.rotation = Quaternion.Euler(new Vector3(-89.98f, -90, 0));
            GameObject carRightGo = GameObject.Instantiate(CarPrefab, transform);
            carRightGo.transform.position = new Vector3(-223.88f, 0.545f, 79.2f);
            carRightGo.transform.rotation = Quaternion.Euler(new Vector3(-89.98f, 90, 0));
        }
    }

}
