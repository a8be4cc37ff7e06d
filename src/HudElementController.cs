/*
 * Places a HUD object in front of the main camera when UpdateElement is called.
 * GUIPositionController calls it on each child element at start. The object goes either to one of
 * eight border points of the viewport, or onto a parent object's renderer bounds. The depth is
 * recomputed from the camera's near clip plane on every call.
 */
using UnityEngine;

[ExecuteInEditMode()]
[AddComponentMenu("Utilities/HudElementController")]
public class HudElementController : MonoBehaviour
{
    public enum BorderPart { LeftBottom, LeftMiddle, LeftTop, TopMiddle, RightTop, RightMiddle, RightBottom, BottomMiddle};

    public Transform ParentObject;

    public bool IsHeightRelative = false;

    public bool IsWidthRelative = false;

    public bool IsScreenAligned = false;

    public BorderPart AlignPosition = BorderPart.LeftBottom;

    public Vector3 ObjectRelativeOffset = Vector3.zero;

    public Vector3 ScreenPositionOffset = Vector3.zero;

    public float WidthScale = 1;

    public float HeightScale = 1;

    public float Zdistance = 0.8f;

    public float ZdistanceOffset = 0f;

    public bool Updated = false;

    #region UNITY_METHODS

    void Start()
    {
    }
	
    void Update()
    {
    }

    void LateUpdate()
    {
    }

    #endregion

    #region PUBLIC_METHODS

    public void UpdateElement()
    {
        // The Inspector value of Zdistance is overwritten each time. A near plane of 0.3 with an
        // offset of 0.05 gives 0.35.
        Zdistance = Camera.main.nearClipPlane + ZdistanceOffset;

        // Screen alignment takes precedence. With neither option set, the position is left
        // unchanged.
        if (IsScreenAligned)
            this.transform.position = AlignToScreen();
        else if (ParentObject != null)
            this.transform.position = PinToObject();
        
    }
 

    #endregion //PUBLIC_METHODS

    #region PRIVATE_METHODS

    Vector3 AlignToScreen()
    {
        Vector3 viewportPosition = Vector3.zero;

        switch(AlignPosition)
        {
            case BorderPart.LeftBottom:
                viewportPosition = new Vector3(0,0, Zdistance);
                break;
            case BorderPart.LeftMiddle:
                viewportPosition = new Vector3(0, 0.5f, Zdistance);
                break;
            case BorderPart.LeftTop:
                viewportPosition = new Vector3(0, 1f, Zdistance);
                break;
            case BorderPart.TopMiddle:
                viewportPosition = new Vector3(0.5f, 1f, Zdistance);
                break;
            case BorderPart.RightTop:
                viewportPosition = new Vector3(1f, 1f, Zdistance);
                break;
            case BorderPart.RightMiddle:
                viewportPosition = new Vector3(1f, 0.5f, Zdistance);
                break;
            case BorderPart.RightBottom:
                viewportPosition = new Vector3(1f, 0f, Zdistance);
                break;
            case BorderPart.BottomMiddle:
                viewportPosition = new Vector3(0.5f, 0, Zdistance);
                break;
        }

        // The offset is added in viewport units, where 0 to 1 spans the screen. RightTop (1, 1)
        // plus (-0.1, -0.1, 0) lands 90% across and 90% up.
        return Camera.main.ViewportToWorldPoint(viewportPosition + ScreenPositionOffset);
    }

    Vector3 PinToObject()
    {
        Vector3 position = Vector3.zero;

        // With no renderer, the position stays at the world origin, and only the offset below
        // moves it.
        if(ParentObject.renderer != null)
        {
            Bounds bounds = ParentObject.renderer.bounds;

            float width = bounds.size.x;
            float height = bounds.size.y;

            position = ParentObject.position; 

            // Shifts by the whole bounds width times the scale. A width of 2 with a WidthScale of
            // 0.5 moves 1 unit along the parent's right axis.
            if (IsWidthRelative)
                position += ParentObject.transform.right * width * WidthScale;
            if (IsHeightRelative)
                position += ParentObject.transform.up * height * HeightScale;
             
        }

        // The offset uses this object's own local axes and scale, and the transform's translation
        // is ignored.
        return position + this.transform.localToWorldMatrix.MultiplyVector(ObjectRelativeOffset);
    }

    #endregion //PRIVATE_METHODS

}
