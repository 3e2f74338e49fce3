/*
 * Spins a propeller about its local forward axis at rateSpeed degrees per second, but not while
 * its grandparent sits below a height of 0.01.
 */
using UnityEngine;

public class PropellerManager : MonoBehaviour
{
    public bool clockwise = true;
    [Range(0, 10000)]
    public int rateSpeed = 1000;
    Transform parent;

    // Use this for initialization
    void Start()
    {
        parent = transform.parent.parent;
    }

    // Update is called once per frame
    void Update()
    {
        if (parent.position.y < 0.01)
        {
            return;
        }

        if (clockwise)
        {
            // E.g. 1000 at 0.02 s per frame turns 20 degrees.
            transform.Rotate(Vector3.forward, rateSpeed * Time.deltaTime);
        }
        else
        {
            transform.Rotate(Vector3.back, rateSpeed * Time.deltaTime);
        }
    }
}
