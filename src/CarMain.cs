using UnityEngine;

/// <summary>
/// The level's car and the camera that follows it, both set in the level scene.
/// </summary>
public class CarMain : SingletonBehaviour<CarMain>
{
    public CarController currentCar;
    public CamSmoothFollow MainCamera;
}
