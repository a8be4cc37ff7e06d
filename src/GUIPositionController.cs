using UnityEngine;

/// <summary>
/// GUI position controller.
/// A simple utility script for positioning the GUI in front of your MAIN Camera
/// </summary>
[AddComponentMenu("GUI/GUIPositionController")]
[ExecuteInEditMode()]
public class GUIPositionController : MonoBehaviour
{
    public Vector3 PositionOffset = Vector3.zero;
		
    #region UNITY_METHODS

    // Use this for initialization
    void Start ()
    {
        // Starts one unit in front of the main camera, lets child HUD elements place themselves
        // from there, then applies the offset and parents to the camera so it follows it.
        Vector3 position = Camera.main.transform.position;
        position +=Camera.main.transform.forward;

        this.transform.position = position;

        HudElementController[] hudElements = GetComponentsInChildren<HudElementController>();
        foreach (HudElementController element in hudElements)
        {
            element.UpdateElement();
        }

        SetControllerPosition();

    }
	
    // Update is called once per frame
	void Update () 
	{
	
	}
	
	#endregion //UNITY_METHODS


    #region PUBLIC_METHODS

    /// <summary>
    /// Sets the position and parents the controller to the main camera
    /// </summary>
    public void SetControllerPosition()
    {
        UpdateController();
        this.transform.parent = Camera.main.transform;
    }
	
    /// <summary>
    /// Updates the position and rotation
    /// </summary>
    public void UpdateController()
    {
        if (Camera.main != null)
        {
            Vector3 position = Camera.main.transform.position;
            position += Camera.main.transform.forward; 
            // Offset is in camera axes: x right, y up, z forward, on top of the one unit ahead.
            position += PositionOffset.x * Camera.main.transform.right +
                        PositionOffset.y * Camera.main.transform.up +
                        PositionOffset.z * Camera.main.transform.forward;

            this.transform.position = position;

           // Looks at a point behind itself along the camera's view, so its forward matches the
           // camera's and the face stays readable.
           this.transform.LookAt(this.transform.position - Camera.main.transform.forward, Camera.main.transform.up);
        }
    }

    #endregion // PUBLIC_METHODS



}
