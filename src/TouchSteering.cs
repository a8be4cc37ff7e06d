/*
 * Turns touches, device tilt and on-screen button flags into driving inputs that other code reads
 * from public fields: steerValue, gasValue, breakValue, handbrake and cameraRotation. The steering
 * mode and handedness are read live from the shared GameManager settings. Awake caches the HUD
 * controllers of every control and their starting offsets. Start then mirrors the layout for the
 * chosen hand and shows the controls of one steering mode. Each Update clears the pedal outputs,
 * raycasts every touch against tagged controls, follows one finger on the wheel, and finally
 * derives steerValue for whichever mode is on.
 */
using UnityEngine;

public class TouchSteering : SingletonBehaviour<TouchSteering>
{
    public Transform steeringWheel;
    public Transform gasPedal;
    public Transform breakPedal;
    public Transform turnLeftButton;
    public Transform turnRightButton;
    public Transform gearButton;

    /// <summary>
    /// When false, the gas pedal fills breakValue instead of gasValue; a touch that begins on the
    /// gear control flips it.
    /// </summary>
    private bool forwardGear = true;

    /// <summary>
    /// The mode flags and handedness are read from settings on every access, so Update follows a
    /// settings change on its next run, but the on-screen layout changes only through the ChangeTo
    /// methods.
    /// </summary>
    public bool wheelSteering
    {
        get { return GameManager.instance.settings.wheelSteering; }
    }

    public bool buttonSteering
    {
        get { return GameManager.instance.settings.buttonSteering; }
    }

    public bool tiltSteering
    {
        get { return GameManager.instance.settings.tiltSteering; }
    }

    private bool rightHanded
    {
        get { return GameManager.instance.settings.rightHanded; }
    }

    public float steerValue;
    /// <summary>
    /// gasValue and breakValue are zeroed at the start of each Update, so they are nonzero only in
    /// frames with a touch on the gas pedal; lastGasValue and lastBrakeValue carry the ramp between
    /// frames and are cleared only when the pedal is used in the other gear.
    /// </summary>
    public float gasValue;
    private float lastGasValue;
    public float breakValue;
    private float lastBrakeValue;
    /// <summary>
    /// Set only for frames in which a touch hits the object tagged breakPedal.
    /// </summary>
    public bool handbrake = false;
    /// <summary>
    /// Starts from the camera's wanted angle when a camera turn button is pressed, then changes by
    /// rotationSpeed degrees per second; this class never writes it to the camera.
    /// </summary>
    public float cameraRotation;
    /// <summary>
    /// Wheel rotation in degrees, kept within plus or minus maxAngle; steerValue is angle /
    /// maxAngle.
    /// </summary>
    public float angle;

    /// <summary>
    /// Holds the result of AngleDir: -1, 0 or 1.
    /// </summary>
    int direction = 0;

    //Touch properties
    private Rect touchZone;	
   

    /// <summary>
    /// Captured from the wheel's HUD offset in Awake. The handedness methods flip the sign of x,
    /// and the steering math subtracts it from touch positions normalized to 0..1.
    /// </summary>
    private Vector2 wheelCenter;          //wheel offset
    private Vector2 gasOffset;
    private Vector2 gearOffset;
    private Vector2 brakeOffset;
    private Vector2 turnLeftOffset;
    private Vector2 turnRightOffset;
    
   
    /// <summary>
    /// fingerId of the touch that grabbed the wheel, or -1 while no finger steers.
    /// </summary>
    private int activeTouch = -1;
    private Vector2 startPosition;          //touch position starting
    private Vector2 lastPosition;           //touch position last
    private Vector2 touchPosition;
    /// <summary>
    /// relativePosition is the steering finger's position divided by the camera's pixel size;
    /// lastRelativePosition keeps the previous frame's value, and lastPosition keeps the smoothed
    /// vector from the wheel center.
    /// </summary>
    private Vector2 relativePosition;
    private Vector2 desiredPosition;
    private Vector2 lastRelativePosition;

    private Vector2 tmpPosition;            //position of touch on screen

    private bool steering = false;

    private Ray ray;
    private RaycastHit hit;


    /// <summary>
    /// Degrees the wheel may turn each way: 540 is one and a half turns, and an angle of 270 gives
    /// a steerValue of 0.5.
    /// </summary>
    public float maxAngle = 540;

    /// <summary>
    /// Camera turn speed in degrees per second.
    /// </summary>
    private float rotationSpeed = 90f;
    /// <summary>
    /// Rate of change of the steer value per second, used by the buttons and by recentering: at 3,
    /// going from 0 to full lock takes about a third of a second.
    /// </summary>
    private float steeringWheelRotationSpeed = 3f;

    /// <summary>
    /// Kept between frames, so holding a turn button builds it up toward -1 or 1.
    /// </summary>
    public float buttonSteerValue;

    /// <summary>
    /// Copy of wheelCenter with its x made positive, to match positions that were mirrored for
    /// left-handed play.
    /// </summary>
    private Vector2 calculationCenter;

    private CamSmoothFollow carCamera;

    /// <summary>
    /// Must finish before any layout change. The wheel and turn-button controllers sit on the
    /// parents of their transforms. The offsets are recorded here before Start overwrites the
    /// controllers' offsets, so the handedness methods keep the original magnitudes. everythingSet
    /// then lets UpdateGasBrakeButtons run.
    /// </summary>
    void Awake()
    {
        carCamera = FindObjectOfType(typeof(CamSmoothFollow)) as CamSmoothFollow;

        wheelHudElement = steeringWheel.parent.GetComponent<HudElementController>();
        gasHudElement = gasPedal.GetComponent<HudElementController>();
        brakeHudElement = breakPedal.GetComponent<HudElementController>();
        gearHudElement = gearButton.GetComponent<HudElementController>();
        turnLeftHudElement = turnLeftButton.parent.GetComponent<HudElementController>();
        turnRightHudElement = turnRightButton.parent.GetComponent<HudElementController>();

        wheelCenter = wheelHudElement.ScreenPositionOffset;
        gasOffset = gasHudElement.ScreenPositionOffset;
        brakeOffset = brakeHudElement.ScreenPositionOffset;
        gearOffset = gearHudElement.ScreenPositionOffset;
        turnLeftOffset = turnLeftHudElement.ScreenPositionOffset;
        turnRightOffset = turnRightHudElement.ScreenPositionOffset;

        everythingSet = true;
    }

    void Start()
    {
        if (rightHanded)
        {
            ChangeToRightHanded();
        }
        else
        {
            ChangeToLeftHanded();
        }

        // Buttons take priority over tilt, and the wheel is shown whenever neither is set, even if
        // wheelSteering is false.
        if (buttonSteering)
        {
            ChangeToButtonSteering();
        }
        else if (tiltSteering)
        {
            ChangeToTiltSteering();
        }
        else
        {
            ChangeToWheelSteering();
        }

        // Pedals and the gear control are shown in every mode.
        gasPedal.gameObject.SetActive(true);
        breakPedal.gameObject.SetActive(true);
        gearButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Anchors the wheel and turn buttons to the bottom-left with positive x offsets. The side for
    /// gas and brake comes from settings.rightHanded, not from this call, so the setting must
    /// already be stored before this is called.
    /// </summary>
    public void ChangeToRightHanded()
    {
        wheelHudElement.AlignPosition = HudElementController.BorderPart.LeftBottom;
        // wheelCenter keeps the new sign because the wheel-steering math reads it.
        wheelCenter.x = Mathf.Abs(wheelCenter.x);
        wheelHudElement.ScreenPositionOffset.x = wheelCenter.x;
        wheelHudElement.UpdateElement();

        UpdateGasBrakeButtons();

        turnLeftHudElement.AlignPosition = HudElementController.BorderPart.LeftBottom;
        turnLeftHudElement.ScreenPositionOffset.x = Mathf.Abs(turnLeftOffset.x);
        turnLeftHudElement.UpdateElement();

        turnRightHudElement.AlignPosition = HudElementController.BorderPart.LeftBottom;
        turnRightHudElement.ScreenPositionOffset.x = Mathf.Abs(turnRightOffset.x);
        turnRightHudElement.UpdateElement();
    }

    /// <summary>
    /// Mirror of ChangeToRightHanded, anchored to the bottom-right with negative offsets.
    /// </summary>
    public void ChangeToLeftHanded()
    {
        wheelHudElement.AlignPosition = HudElementController.BorderPart.RightBottom;
        wheelCenter.x = -Mathf.Abs(wheelCenter.x);
        wheelHudElement.ScreenPositionOffset.x = wheelCenter.x;
        wheelHudElement.UpdateElement();
        
        UpdateGasBrakeButtons();

        turnLeftHudElement.AlignPosition = HudElementController.BorderPart.RightBottom;
        // Each turn button takes the other's offset magnitude, which swaps their distances from
        // the anchored edge.
        turnLeftHudElement.ScreenPositionOffset.x = -Mathf.Abs(turnRightOffset.x);
        turnLeftHudElement.UpdateElement();

        turnRightHudElement.AlignPosition = HudElementController.BorderPart.RightBottom;
        turnRightHudElement.ScreenPositionOffset.x = -Mathf.Abs(turnLeftOffset.x);
        turnRightHudElement.UpdateElement();
    }

    /// <summary>
    /// Shows the turn buttons and hides the wheel, then repositions the pedals, because the brake's
    /// side depends on settings.tiltSteering; settings must be updated before this call.
    /// </summary>
    public void ChangeToButtonSteering()
    {
        turnLeftButton.parent.gameObject.SetActive(true);
        turnRightButton.parent.gameObject.SetActive(true);
        steeringWheel.parent.gameObject.SetActive(false);

        UpdateGasBrakeButtons();
    }

    /// <summary>
    /// Hides both the wheel and the turn buttons; steering then comes from the accelerometer in
    /// Update.
    /// </summary>
    public void ChangeToTiltSteering()
    {
        turnLeftButton.parent.gameObject.SetActive(false);
        turnRightButton.parent.gameObject.SetActive(false);
        steeringWheel.parent.gameObject.SetActive(false);

        UpdateGasBrakeButtons();
    }

    /// <summary>
    /// Places gas and gear on the side opposite the wheel: bottom-right for right-handed play,
    /// bottom-left otherwise. The brake normally shares their side, but in tilt mode it moves to
    /// the other bottom corner at the gas pedal's distance from the edge, so each hand gets one
    /// pedal. Returns early until Awake has cached the controllers.
    /// </summary>
    private void UpdateGasBrakeButtons()
    {
       if (!everythingSet)
        {
            return;
        }

       if (GameManager.instance.settings.rightHanded)
        {
            gasHudElement.AlignPosition = HudElementController.BorderPart.RightBottom;
            gasHudElement.ScreenPositionOffset.x = -Mathf.Abs(gasOffset.x);
            gasHudElement.UpdateElement();

            gearHudElement.AlignPosition = HudElementController.BorderPart.RightBottom;
            gearHudElement.ScreenPositionOffset.x = -Mathf.Abs(gearOffset.x);
            gearHudElement.UpdateElement();

            if (tiltSteering)
            {
                brakeHudElement.AlignPosition = HudElementController.BorderPart.LeftBottom;
                brakeHudElement.ScreenPositionOffset.x = Mathf.Abs(gasOffset.x);
            }
            else
            {
                brakeHudElement.AlignPosition = HudElementController.BorderPart.RightBottom;
                brakeHudElement.ScreenPositionOffset.x = -Mathf.Abs(brakeOffset.x);
            }

            brakeHudElement.UpdateElement();
        } 
        else
        {
            gasHudElement.AlignPosition = HudElementController.BorderPart.LeftBottom;
            gasHudElement.ScreenPositionOffset.x = Mathf.Abs(gasOffset.x);
            gasHudElement.UpdateElement();

            gearHudElement.AlignPosition = HudElementController.BorderPart.LeftBottom;
            gearHudElement.ScreenPositionOffset.x = Mathf.Abs(gearOffset.x);
            gearHudElement.UpdateElement();

            if (tiltSteering)
            {
                brakeHudElement.AlignPosition = HudElementController.BorderPart.RightBottom;
                brakeHudElement.ScreenPositionOffset.x = -Mathf.Abs(gasOffset.x);
            }
            else
            {
                brakeHudElement.AlignPosition = HudElementController.BorderPart.LeftBottom;
                brakeHudElement.ScreenPositionOffset.x = Mathf.Abs(brakeOffset.x);
            }

            brakeHudElement.UpdateElement();

        }
    }

    /// <summary>
    /// Shows only the wheel, then repositions the pedals from the current settings.
    /// </summary>
    public void ChangeToWheelSteering()
    {
        turnLeftButton.parent.gameObject.SetActive(false);
        turnRightButton.parent.gameObject.SetActive(false);
        steeringWheel.parent.gameObject.SetActive(true);

        UpdateGasBrakeButtons();
    }

    /// <summary>
    /// Meant for press and release events. A press seeds cameraRotation from the camera's current
    /// wanted angle and turns off autoRotate. A release only stops the turn and leaves autoRotate
    /// off until TurnCameraAuto runs. Both clear the front and top camera flags. Turning left
    /// raises cameraRotation.
    /// </summary>
    public void TurnCameraLeft(bool pressed)
    {
        carCamera.frontCarCamera = false;
        carCamera.topCarCamera = false;

        if (pressed)
        {
            cameraRotation = carCamera.wantedRotationAngle;
            carCamera.autoRotate = false;
            turnCameraLeft = true;
        }
        else
        {
            turnCameraLeft = false;
        }

        
    }

    /// <summary>
    /// Same as TurnCameraLeft, but the held turn lowers cameraRotation.
    /// </summary>
    public void TurnCameraRight(bool pressed)
    {
        carCamera.frontCarCamera = false;
        carCamera.topCarCamera = false;

        if (pressed)
        {
            cameraRotation = carCamera.wantedRotationAngle;
            carCamera.autoRotate = false;
            turnCameraRight = true;
        }
        else
        {
            turnCameraRight = false;
        }
    }

    public void TurnCameraAuto()
    {
        carCamera.topCarCamera = false;
        carCamera.frontCarCamera = false;
        carCamera.autoRotate = true;
    }

   

    /// <summary>
    /// Held-state flags read in Update to change cameraRotation each frame.
    /// </summary>
    private bool turnCameraLeft, turnCameraRight;

    /// <summary>
    /// Set from outside this class; in button mode they steer like holding a turn button, with left
    /// winning when both are set.
    /// </summary>
    public bool turnLeft, turnRight;

    /// <summary>
    /// The camera methods set the flags so that only one of top, front and auto is on.
    /// </summary>
    public void TopCamera()
    {
        carCamera.frontCarCamera = false;
        carCamera.autoRotate = false;
        carCamera.topCarCamera = true;
    }

    public void CarFrontCamera()
    {
        carCamera.frontCarCamera = true;
        carCamera.autoRotate = false;
        carCamera.topCarCamera = false;
    }

    /// <summary>
    /// Expects the gear button's first child to hold the forward image at index 0 and the reverse
    /// image at index 1.
    /// </summary>
    private void UpdateGearSprite()
    {
        if (forwardGear)
        {
            gearButton.GetChild(0).GetChild(0).gameObject.SetActive(true);
            gearButton.GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            gearButton.GetChild(0).GetChild(0).gameObject.SetActive(false);
            gearButton.GetChild(0).GetChild(1).gameObject.SetActive(true);
        }
    }

     private HudElementController wheelHudElement;
    private HudElementController gasHudElement;
    private HudElementController brakeHudElement;
    private HudElementController turnLeftHudElement;
    private HudElementController turnRightHudElement;
    private HudElementController gearHudElement;

    /// <summary>
    /// Smoothed tilt value, carried into the next frame through prevAccelerationX.
    /// </summary>
    private float accX;
    private float prevAccelerationX;

    private bool everythingSet = false;

    private bool gasHit;
    private bool brakeHit;

    /// <summary>
    /// The order matters: outputs are cleared, held button flags are applied, touches are
    /// processed, and only then is steerValue computed for the current mode, so it reflects this
    /// frame's input.
    /// </summary>
    void Update()
    {
        // Clearing first makes a lifted finger read as zero input at once.
        gasValue = 0f;
        breakValue = 0f;
        handbrake = false;

        gasHit = false;
        brakeHit = false;

        if (buttonSteering)
        {
            // Cleared here and set again by a held flag or by a touch on a turn button; when it
            // stays false, the button branch at the end recenters.
            steering = false;

            if (turnLeft)
            {
                steering = true;
                buttonSteerValue -= steeringWheelRotationSpeed * Time.deltaTime;
                buttonSteerValue = Mathf.Clamp(buttonSteerValue, -1, 1);
            }
            else if (turnRight)
            {
                steering = true;
                buttonSteerValue += steeringWheelRotationSpeed * Time.deltaTime;
                buttonSteerValue = Mathf.Clamp(buttonSteerValue, -1, 1);
            }
        }

        // Holding both camera buttons cancels out.
        if(turnCameraLeft)
        {
            cameraRotation += rotationSpeed * Time.deltaTime;
        }

        if (turnCameraRight)
        {
            cameraRotation -= rotationSpeed * Time.deltaTime;
        }

        // Only one to five touches are processed; with six or more, the frame gives no pedal input
        // and the wheel finger is not updated.
        if (Input.touchCount > 0 && Input.touchCount < 6)
        {
            foreach (Touch touch in Input.touches)
            {
                // Handle the touch

                if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, 3.0f))
                {
                   

                    // The ray from the main camera through the touch reaches only 3 units, so
                    // controls need colliders that close to the camera; the hit object's tag
                    // decides the action.
                    if (hit.transform.tag == "gasPedal")
                    {
                        if (forwardGear)
                        {
                            // Eases toward 1 from the last value. Integer division makes the rate
                            // 2 + sensitivity / 2 with the fraction dropped: sensitivity 5 gives
                            // 4, so at 60 fps the factor is about 0.067 and the first frame yields
                            // about 0.067.
                            gasValue = Mathf.Lerp(lastGasValue, 1, Time.deltaTime * (2 + GameManager.instance.settings.sensitivity / 2));
                            lastGasValue = gasValue;
                            lastBrakeValue = 0;

                            gasHit = true;
                        }
                        else
                        {
                            breakValue = Mathf.Lerp(lastBrakeValue, 1, Time.deltaTime * (2 + GameManager.instance.settings.sensitivity / 2));
                            lastBrakeValue = breakValue;
                            lastGasValue = 0;

                            brakeHit = true;
                        }

                        // continue also skips the wheel-tracking block below, so a touch on a
                        // pedal neither grabs nor releases the wheel.
                        continue;
                    }
                    else if (hit.transform.tag == "gear")
                    {
                        // Toggling only on Began keeps a held finger from flipping the gear every
                        // frame.
                        if (touch.phase == TouchPhase.Began)
                        {
                            forwardGear = !forwardGear;
                            UpdateGearSprite();
                        }

                        continue;
                    }
                    //Click on the brake button and/or handbrake button
                    else if (hit.transform.tag == "breakPedal")
                    {
                        handbrake = true;
                        continue;
                    }

                    //Click and hold on the turn left or right button
                    if (buttonSteering)
                    {
                        // A touch on a turn button adds the same step as the turnLeft and
                        // turnRight flags.
                        if (hit.transform.tag == "turnLeft")
                        {
                            steering = true;
                            buttonSteerValue -= steeringWheelRotationSpeed * Time.deltaTime;
                            buttonSteerValue = Mathf.Clamp(buttonSteerValue, -1, 1);
                        }
                        else if (hit.transform.tag == "turnRight")
                        {
                            steering = true;
                            buttonSteerValue += steeringWheelRotationSpeed * Time.deltaTime;
                            buttonSteerValue = Mathf.Clamp(buttonSteerValue, -1, 1);
                        }
                    }
                }
                
                if (wheelSteering)
                {
                    // Positions are divided by the camera's pixel size, giving 0..1 across the
                    // screen.
                    tmpPosition = touch.position;
                    tmpPosition.x = tmpPosition.x / Camera.main.pixelWidth;
                    tmpPosition.y = tmpPosition.y / Camera.main.pixelHeight;

                    // A new finger grabs the wheel only while no other finger holds it, and only
                    // if it starts in the lower 60% of the screen: within the left 60% for
                    // right-handed play or the right 60% for left-handed play. InSteeringRange
                    // uses the same zone.
                    if (touch.phase == TouchPhase.Began && activeTouch == -1)
                    {
                        //first touch
                        if ((rightHanded && tmpPosition.x < 0.6f && tmpPosition.y < 0.6f) || (!rightHanded && tmpPosition.x > 0.4f && tmpPosition.y < 0.6f))
                        {
                            activeTouch = touch.fingerId;
                            steering = true;

                            startPosition = touch.position;
                            startPosition.x = startPosition.x / Camera.main.pixelWidth;
                            startPosition.y = startPosition.y / Camera.main.pixelHeight;

                            relativePosition = startPosition;
                            lastRelativePosition = relativePosition;

                            lastPosition = relativePosition - wheelCenter;
                            // Both arguments are the same vector, so direction starts at 0.
                            direction = (int)AngleDir(lastPosition, (relativePosition - wheelCenter), Vector3.forward);
                        }
                    }

                    //new position
                    if (touch.fingerId == activeTouch)
                    {
                        // Updated on every frame in which the grabbing finger is reported, whether
                        // it moved or not.
                        touchPosition = touch.position;
                        relativePosition.x = touchPosition.x / Camera.main.pixelWidth;
                        relativePosition.y = touchPosition.y / Camera.main.pixelHeight;
                    }

                    if (touch.fingerId == activeTouch)
                    {
                        // Lifting or losing the finger frees the wheel; with steering false, the
                        // wheel recenters below.
                        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        {
                            activeTouch = -1;
                            steering = false;
                            direction = 0;
                        }
                    }
                }
            }
        }

        if (wheelSteering)
        {
            // Requires steering and a finger still inside the zone; sliding out of the zone
            // recenters the wheel while the finger stays assigned.
            if (InSteeringRange(relativePosition))
            {
                if (!rightHanded)
                {
                    // Left-handed positions are mirrored so the math below can use right-handed
                    // geometry.
                    relativePosition.x = 1 - relativePosition.x;
                }

                // calculationCenter uses the positive x of wheelCenter because the position was
                // mirrored above. desiredPosition then moves from lastPosition toward the finger's
                // current offset by a Slerp fraction of Time.deltaTime * 4, about 0.067 at 60 fps,
                // which smooths the wheel.
                calculationCenter = wheelCenter;
                calculationCenter.x = Mathf.Abs(wheelCenter.x);

                //new angle
                desiredPosition = Vector3.Slerp(lastPosition, relativePosition - calculationCenter, Time.deltaTime * 4f);
                // direction is the sign of the turn from the last finger offset to the current one
                // around the screen's normal; it is inverted for left-handed play to undo the
                // mirroring.
                direction = (int)AngleDir((lastRelativePosition - calculationCenter), (relativePosition - calculationCenter), Vector3.forward);

                if (!rightHanded)
                {
                    direction = direction * -1;
                }

                // Vector3.Angle is unsigned, so direction supplies the sign: -1 turns the wheel
                // toward positive angles and 1 toward negative ones.
                if (direction == -1)
                {
                    angle += Vector3.Angle(desiredPosition, lastPosition);
                }
                else if (direction == 1)
                {
                    angle -= Vector3.Angle(desiredPosition, lastPosition);
                }

                angle = Mathf.Clamp(angle, -maxAngle, maxAngle);

                // At exactly plus or minus maxAngle, the wheel and steerValue keep their previous
                // values.
                if (Mathf.Abs(angle) < maxAngle)
                {
                    steeringWheel.transform.localRotation = Quaternion.Euler(0, angle, 0);
                    steerValue = angle / maxAngle;
                }

                lastPosition = desiredPosition;
                lastRelativePosition = relativePosition;
            }
            else
            {
                //Back to center
                if (Mathf.Abs(steerValue) > 0.1f)
                {
                    // Steps steerValue toward 0 at steeringWheelRotationSpeed per second and snaps
                    // it to 0 below 0.1: from 1 at 3 per second this takes about 0.3 s. angle is
                    // synced afterward, so a new grab starts from the rotation shown.
                    steerValue -= steeringWheelRotationSpeed * Time.deltaTime * Mathf.Sign(steerValue);
                    steeringWheel.transform.localRotation = Quaternion.Euler(0, steerValue * maxAngle, 0);
                }
                else
                {
                    steeringWheel.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    steerValue = 0;
                }

                angle = steerValue  * maxAngle;
            }
        }
        else if (tiltSteering)
        {
            // Sideways acceleration is scaled by 4, so a reading of 0.25 already reaches 1 after
            // the clamp; the lerp factor Time.deltaTime * 10, about 0.17 at 60 fps, smooths the
            // result.
            accX = Input.acceleration.x * 4;
            accX = Mathf.Clamp(Mathf.Lerp(prevAccelerationX, accX, Time.deltaTime * 10), -1, 1);

            // Only an exact 0 counts as not steering.
            if (accX != 0)
            {
                steering = true;
            }
            else
            {
                steering = false;
            }

            prevAccelerationX = accX;

            if (!steering)
            {
                //Back to center
                if (Mathf.Abs(accX) > 0.1f)
                {
                    accX -= steeringWheelRotationSpeed * Time.deltaTime * Mathf.Sign(accX);
                }
                else
                {
                    accX = 0;
                }
            }

            steerValue = accX;
        }
        else if (buttonSteering)
        {
            // With no turn input this frame, the button value returns to center the same way as
            // the wheel.
            if (!steering)
            {
                //Back to center
                if (Mathf.Abs(buttonSteerValue) > 0.1f)
                {
                    buttonSteerValue -= steeringWheelRotationSpeed * Time.deltaTime * Mathf.Sign(buttonSteerValue);
                }
                else
                {
                    buttonSteerValue = 0;
                }
            }

            steerValue = buttonSteerValue;
        }
    }

    /// <summary>
    /// Same zone as the first-touch test in Update, and only while a finger is steering.
    /// </summary>
    bool InSteeringRange(Vector2 position)
    {
        if (rightHanded)
        {
            return position.x < 0.6f && position.y < 0.6f && steering;
        }
        else
        {
            return position.x > 0.4f && position.y < 0.6f && steering;
        }
    }

    /// <summary>
    /// Hides the current mode's controls plus the pedals and gear when the component is disabled in
    /// play mode; the null checks skip this when the wheel reference or the GameManager instance is
    /// missing.
    /// </summary>
    void OnDisable()
    {
        if (steeringWheel != null && Application.isPlaying && GameManager.instance != null)
        {
            if (buttonSteering)
            {
                turnLeftButton.parent.gameObject.SetActive(false);
                turnRightButton.parent.gameObject.SetActive(false);
            }
            else if (wheelSteering)
            {
                steeringWheel.parent.gameObject.SetActive(false);
            }

            gearButton.gameObject.SetActive(false);
            gasPedal.gameObject.SetActive(false);
            breakPedal.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // On first enable this runs after Awake and before Start. It waits for GameManager's own
        // everythingSet flag, then shows the controls again and repositions the pedals.
        if (steeringWheel != null && GameManager.instance != null && GameManager.instance.everythingSet)
        {
            if (buttonSteering)
            {
                turnLeftButton.parent.gameObject.SetActive(true);
                turnRightButton.parent.gameObject.SetActive(true);
            }
            else if (wheelSteering)
            {
                steeringWheel.parent.gameObject.SetActive(true);
            }

            gasPedal.gameObject.SetActive(true);
            gearButton.gameObject.SetActive(true);
            breakPedal.gameObject.SetActive(true);

            UpdateGasBrakeButtons();
        }
    }

    //Steering operations:

    float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        // Returns the sign of (fwd × targetDir) · up: with fwd (1,0,0), targetDir (0,1,0) and up
        // Vector3.forward, the cross product is (0,0,1) and the result is 1; parallel or zero
        // vectors give 0.
        Vector3 perp = Vector3.Cross(fwd, targetDir);
        float dir = Vector3.Dot(perp, up);

        if (dir > 0.0)
        {
            return 1;
        }
        else if (dir < 0.0)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}
