/*
 * Moves a car along its local down axis every frame and destroys it once it is more than 500 units
 * from where it started.
 */
using UnityEngine;

public class CarAutoGo : MonoBehaviour
{
    [Range(0f, 60f)]
    public float speed = 10f;
    [Range(10f, 100f)]
    public float intensity = 10f;

    private Vector3 posOrigin;
    private float intensityOld = 10f;

    private Light light1;
    private Light light2;

    void Start()
    {
        posOrigin = transform.position;
        // Requires at least two Light components on this object or its children, or the index
        // throws.
        light1 = GetComponentsInChildren<Light>()[0];
        light2 = GetComponentsInChildren<Light>()[1];
        intensity = light1.intensity;
        intensityOld = intensity;
    }

    void Update()
    {
        transform.Translate(Vector3.down * speed * Time.deltaTime);

        if (Vector3.Distance(posOrigin, transform.position) > 500)
        {
            Destroy(gameObject);
        }
    }

}
