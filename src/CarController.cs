using UnityEngine;

/// <summary>
/// The player's car: its engine sound and its body, which a crash continue stops.
/// </summary>
public class CarController : MonoBehaviour
{
    public bool dead;

    public void SoundOff()
    {
        GetComponent<AudioSource>().mute = true;
    }

    /// <summary>
    /// The sound stays off while effects are muted in the settings.
    /// </summary>
    public void SoundOn()
    {
        GetComponent<AudioSource>().mute = GameManager.instance.settings.muteFX;
    }

    public void Stop()
    {
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }
}
