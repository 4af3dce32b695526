using UnityEngine;

/// <summary>
/// Has no behaviour; enemy cannon logic lives in Cannon.
/// </summary>
public class CannonEnemy : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
