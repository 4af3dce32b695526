using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Follows the average position of the targets and zooms out as they spread apart.
/// </summary>
public class OldCameraController : MonoBehaviour {
    [HideInInspector]
    public List<GameObject> Targets;
    private Vector3 CameraPosition;
    private float DepthUpdateSpeed = 15.0f;
    private float PositionUpdateSpeed = 15.0f;
    private float DepthMax = -10f;
    private float DepthMin = -30f;
    private float HalfXBounds = 50;
    private float HalfYBounds = 50;
    private float HalfZBounds = 50;
    // Use this for initialization
    void Start () {
        Targets = new List<GameObject>();
        Targets.Add(PlayerController.Player);
    }
	private void FixedUpdate()
	{
        // The death and victory sequences hold the camera for their own pan and zoom.
        if (PauseMenuScript.InDeathScreen) return;
        // Set the target location of the camera to the center of the targets
        CalculateCameraLocations();
        // Move the camera to the target
        MoveCamera();
    }//FixedUpdate()
	private void MoveCamera()
    {
        Vector3 oldLoc = gameObject.transform.position;
        if (oldLoc != CameraPosition)
        {
            // Start from the current position, and move towards the intended position.
            Vector3 newLoc = Vector3.zero;
            newLoc.x = Mathf.MoveTowards(oldLoc.x, CameraPosition.x, PositionUpdateSpeed * Time.deltaTime);
            newLoc.y = Mathf.MoveTowards(oldLoc.y, CameraPosition.y, PositionUpdateSpeed * Time.deltaTime);
            newLoc.z = Mathf.MoveTowards(oldLoc.z, CameraPosition.z, DepthUpdateSpeed * Time.deltaTime);
            
            // Move the camera.
            gameObject.transform.position = newLoc;
            // The depth magnitude is used as the orthographic size, so z from -10 to -30 gives
            // sizes 10 to 30.
            Camera.main.orthographicSize = Mathf.Abs(newLoc.z);
        }
    }//MoveCamera
	private void CalculateCameraLocations()
    {
        Vector3 averagePosition = Vector3.zero;
        Vector3 positionSum = Vector3.zero;
        Bounds b = new Bounds();

        for (int i = 0; i < Targets.Count; i++)
        {
            Vector3 position = Targets[i].transform.position;
            positionSum += position;
            if (i == 0) b = new Bounds(position, Vector3.zero);
            b.Encapsulate(position);
        }//foreach

        // An empty Targets list divides by zero and gives a NaN position.
        averagePosition = positionSum / Targets.Count;

        float totalWidth = b.extents.x + b.extents.y;
        // e.g. extents x 10 and y 15 give 25 against 50, so t is 0.5 and depth -20.
        float t = Mathf.InverseLerp(0, (HalfXBounds + HalfYBounds) / 2, totalWidth);

        float newDepth = Mathf.Lerp(DepthMax, DepthMin, t);
        CameraPosition = new Vector3(averagePosition.x, averagePosition.y, newDepth);
    }//CalculateCameraLocations
}
