/*
 * Holds the current game step and guide key as a lazily created singleton. Changing to a different
 * step resets the guide key to -1 and logs the new step.
 */
using UnityEngine;
using UnityFramework;

public class ProxyGame : ProxyBase
{
    private static ProxyGame _instance;

    private EGAMESTEP _currentGameStep;
    private int _currentGuideKey;

    private ProxyGame():base(EPROXYTYPE.ProxyGame)
    {
    }

    public static ProxyGame Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyGame();
            }
            return _instance;
        }
    }

    public EGAMESTEP CurrentGameStep
    {
        get
        {
            return _currentGameStep;
        }
        set
        {
            // Assigning the same step again does nothing and keeps the guide key.
            if (value != _currentGameStep)
            {
                _currentGameStep = value;

                CurrentGuideKey = -1;
                Debug.Log("_currentGameStep = " + _currentGameStep.ToString());
            }
        }
    }

    public int CurrentGuideKey
    {
        get
        {
            return _currentGuideKey;
        }
        set
        {
            _currentGuideKey = value;
        }
    }
}
