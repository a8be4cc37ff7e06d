using UnityEngine;

/// <summary>
/// Follows the car from behind at distance and height, turning smoothly to wantedRotationAngle:
/// the car's yaw when autoRotate, else the angle TouchSteering turns while a camera button is held.
/// </summary>
public class CamSmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 6f;
    public float height = 3f;
    public float rotationDamping = 3f;
    public float topHeight = 12f;
    public float frontDistance = 2f;

    public bool autoRotate = true;
    public bool topCarCamera;
    public bool frontCarCamera;
    public float wantedRotationAngle;

    private bool gameOver;

    void LateUpdate()
    {
        if (gameOver)
        {
            // The camera keeps its place and keeps looking at the car.
            transform.LookAt(target.position, Vector3.up);
        }
        else if (topCarCamera)
        {
            transform.position = target.position + Vector3.up * topHeight;
            transform.LookAt(target.position, target.forward);
        }
        else if (frontCarCamera)
        {
            transform.position = target.position + target.forward * frontDistance + Vector3.up;
            transform.rotation = target.rotation;
        }
        else
        {
            wantedRotationAngle = autoRotate ? target.eulerAngles.y : TouchSteering.instance.cameraRotation;
            float currentRotationAngle = Mathf.LerpAngle(transform.eulerAngles.y, wantedRotationAngle, rotationDamping * Time.deltaTime);
            transform.position = target.position - Quaternion.Euler(0f, currentRotationAngle, 0f) * Vector3.forward * distance + Vector3.up * height;
            transform.LookAt(target.position, Vector3.up);
        }
    }

    public void GameOverCamera()
    {
        gameOver = true;
    }
}
