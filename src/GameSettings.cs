/*
 * Holds the player's audio, steering, handedness, sensitivity and crash-protection choices, and
 * saves each one to PlayerPrefs under its own key as soon as its property is assigned. Init loads
 * the choices back, so it must run before the values are read. It assigns the backing fields
 * directly, so loading writes nothing back to storage. The keys used by the setters and by Init
 * have to match, or a saved choice is silently replaced by its default.
 */
using System;
using UnityEngine;

[Serializable]
public class GameSettings
{
    private bool _muteFX = false;

    public bool muteFX
    {
        get{ return _muteFX; }
        set
        {
            _muteFX = value;
            PlayerPrefsX.SetBool("MuteFX", _muteFX);
        }
    }

    private bool _muteMusic = false;

    public bool muteMusic
    {
        get { return _muteMusic; }
        set
        {
            _muteMusic = value;
            PlayerPrefsX.SetBool("MuteMusic", _muteMusic);
        }
    }

    private bool _buttonSteering = false;

    public bool buttonSteering
    {
        get { return _buttonSteering; }
        set
        {
            _buttonSteering = value;
            PlayerPrefsX.SetBool("ButtonsSteering", _buttonSteering);
        }
    }

    private bool _wheelSteering = false;

    public bool wheelSteering
    {
        get { return _wheelSteering; }
        set
        {
            _wheelSteering = value;
            PlayerPrefsX.SetBool("WheelSteering", _wheelSteering);
        }
    }

    private bool _tiltSteering = false;

    public bool tiltSteering
    {
        get { return _tiltSteering; }
        set
        {
            _tiltSteering = value;
            PlayerPrefsX.SetBool("TiltSteering", _tiltSteering);
        }
    }

    private bool _rightHanded = false;

    public bool rightHanded
    {
        get { return _rightHanded; }
        set
        {
            _rightHanded = value;
            PlayerPrefsX.SetBool("RightHanded", _rightHanded);
        }
    }

    private int _sensitivity = 5;

    public int sensitivity
    {
        get { return _sensitivity; }
        set
        {
            _sensitivity = value; 
            // Sensitivity is stored with plain PlayerPrefs.SetInt, while the flags go through
            // PlayerPrefsX.
            PlayerPrefs.SetInt("Sensitivity", _sensitivity);
        }
    }

    private bool _crashProtectionFirst = true;

    public bool crashProtectionFirst
    {
        get { return _crashProtectionFirst; }
        set
        {
            _crashProtectionFirst = value;
            PlayerPrefsX.SetBool("CrashProtectionFirst", _crashProtectionFirst);
        }
    }

    public void Init()
    {
        _muteFX = PlayerPrefsX.GetBool("MuteFX", false);
        _muteMusic = PlayerPrefsX.GetBool("MuteMusic", false);

        _wheelSteering = PlayerPrefsX.GetBool("WheelSteering", false);
        _buttonSteering = PlayerPrefsX.GetBool("ButtonsSteering", false);
        _tiltSteering = PlayerPrefsX.GetBool("TiltSteering", false);

        // When no steering mode was ever saved, button steering becomes the mode; this default
        // stays only in memory until the buttonSteering setter saves it.
        if (!_wheelSteering && !_tiltSteering && !_buttonSteering)
        {
            //default value
            _buttonSteering = true;
        }

        // The saved default for handedness is true here, while the field starts false, so a fresh
        // install reads as right-handed once Init has run.
        _rightHanded = PlayerPrefsX.GetBool("RightHanded", true);
        _sensitivity = PlayerPrefs.GetInt("Sensitivity", 5);
        _crashProtectionFirst = PlayerPrefsX.GetBool("CrashProtectionFirst", true);
    }
}
