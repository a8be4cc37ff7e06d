/*
 * Spins its object around the local Y axis at rotationSpeed degrees per second, independent of
 * frame rate.
 */
using UnityEngine;

public class RotateCarsMenu : MonoBehaviour 
{
    private Transform _transform;
    public float rotationSpeed = 90f;

    void Awake()
    {
        _transform = transform;    
    }
	
    void Update()
    {
        _transform.localRotation *= Quaternion.Euler(0f, rotationSpeed * Time.deltaTime, 0f);
    }
}
