using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 全部字母: the 26 letters in ELETTER order (Id = index), in four chapters A-H, I-O, P-V, W-Z.
/// Whether a letter is learned is kept in PlayerPrefs.
/// </summary>
public static class AllLetter
{
    private const string LearnKey = "LetterLearn";

    private static List<LetterData> _allLetter;

    public static List<LetterData> GetAllLetterData()
    {
        if (_allLetter == null)
        {
            _allLetter = new List<LetterData>();
            for (int i = 0; i < 26; i++)
            {
                ELETTER letter = (ELETTER)i;
                _allLetter.Add(new LetterData()
                {
                    Id = i,
                    Letter = letter,
                    BelongChapter = letter < ELETTER.I ? ECHAPTER.Chapter1
                        : letter < ELETTER.P ? ECHAPTER.Chapter2
                        : letter < ELETTER.W ? ECHAPTER.Chapter3
                        : ECHAPTER.Chapter4,
                    IsLearn = PlayerPrefs.GetInt(LearnKey + letter) == 1,
                });
            }
        }
        return _allLetter;
    }

    public static LetterData GetLetterData(int index)
    {
        return GetAllLetterData()[index];
    }

    public static LetterData GetLetterData(ELETTER letter)
    {
        return GetAllLetterData()[(int)letter];
    }

    /// <summary>
    /// Marks the letter learned and saves it.
    /// </summary>
    public static void UnLockLetter(ELETTER letter)
    {
        SetLearn(GetLetterData(letter), true);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Every letter learned, in the saved state and in ProxyPlayer's unlocked list.
    /// </summary>
    public static void UnLockAllLetter()
    {
        foreach (LetterData data in GetAllLetterData())
        {
            SetLearn(data, true);
        }
        PlayerPrefs.Save();
        ProxyPlayer.Instance.UnLockAllLetter();
    }

    /// <summary>
    /// Every letter not learned, in the saved state and in ProxyPlayer's unlocked list.
    /// </summary>
    public static void LockAllLetter()
    {
        foreach (LetterData data in GetAllLetterData())
        {
            SetLearn(data, false);
        }
        PlayerPrefs.Save();
        ProxyPlayer.Instance.LockAllLetter();
    }

    private static void SetLearn(LetterData data, bool isLearn)
    {
        data.IsLearn = isLearn;
        PlayerPrefs.SetInt(LearnKey + data.Letter, isLearn ? 1 : 0);
    }
}

/// <summary>
/// Where the result card shows a letter's capital (LetterPos1) and lower case (LetterPos2); one
/// entry per letter in Resources/Data/LetterPos.
/// </summary>
[Serializable]
public class LetterPos
{
    public Vector3 LetterPos1;
    public Vector3 LetterPos2;
}
