/*
 * Counts elapsed play time for the current level, shows it as minutes and seconds, and takes away
 * one of three stars at each of three deadlines. Reset restarts the count and picks the extra time
 * allowance for the selected game mode; until Reset runs, the allowance is 0.
 */
using UnityEngine;

public class Timer : SingletonBehaviour<Timer>
{
    public UILabel timerMesh;
    public UISprite star1;
    public UISprite star2;
    public UISprite star3;

    public float guiTime;
    private int roundedSeconds;
    public int displaySeconds;
    public int displayMinutes;
    private float _additionalTime;
    public int score = 3;

    public float funAddTime = 30;
    public float kidsAddTime = 60;
    public float babyAddTime = 1000;

    void Start()
    {
        guiTime = 0.0f;
    }

    void Update()
    {
        guiTime += Time.deltaTime;
        // The int cast drops the fraction before rounding, so 125.7 s becomes 125 and is shown as
        // 02:05.
        roundedSeconds = Mathf.CeilToInt((int)guiTime);
        displaySeconds = roundedSeconds % 60;
        displayMinutes = roundedSeconds / 60;

        // Stars drop at the target time, 45 s later and 90 s later: with a target of 60 s in
        // normal mode, score falls to 2 at 60 s, to 1 at 105 s and to 0 at 150 s.
        float time = GameManager.instance.targetTimes[GameManager.instance.currentLevel] + _additionalTime;

        if(guiTime >= time)
        {
            star3.enabled = false;
            score = 2;
        }

        if (guiTime >= time + 45)
        {
            star2.enabled = false;
            score = 1;
        }
        if (guiTime >= time + 90)
        {
            star1.enabled = false;
            score = 0;
        }

        timerMesh.text = string.Format("{0:00}:{1:00}", displayMinutes, displaySeconds) + " SEC";
    }

    /// <summary>
    /// Restarts the clock and restores all stars and the score.
    /// </summary>
    public void Reset()
    {
        guiTime = 0f;
        score = 3;

        star1.enabled = true;
        star2.enabled = true;
        star3.enabled = true;

        // A mode missing from this switch keeps the allowance from the previous Reset.
        switch(GameManager.instance.selectedMode)
        {
            case GameManager.GameModes.normal: _additionalTime = 0;
                break;
            case GameManager.GameModes.fun: _additionalTime = funAddTime;
                break;
            case GameManager.GameModes.kids: _additionalTime = kidsAddTime;
                break;
            case GameManager.GameModes.baby: _additionalTime = babyAddTime;
                break;
        }
    }
}
