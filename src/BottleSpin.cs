using UnityEngine;

/// <summary>
/// Spins the bottle's sprite while it flies and turns off the trails once the bottle breaks.
/// </summary>
public class BottleSpin : MonoBehaviour
{
    TrailRenderer[] trails;
    Bottle bottleScript;

    // Start is called before the first frame update
    void Start()
    {
        trails = GetComponentsInChildren<TrailRenderer>();
        bottleScript = GetComponentInParent<Bottle>();
    }

    // Update is called once per frame
    void Update()
    {
        if (bottleScript.Destroyed)
        {
            foreach (var item in trails)
            {
                item.enabled = false;
            }
        }
        else
        {
            transform.Rotate(Vector3.forward, Time.deltaTime * -1000);
        }
    }
}
