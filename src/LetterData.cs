/*
 * Serializable record of a letter, its word, chapter and learned flag.
 */
using System;

[Serializable]
public class LetterData
{
    public int Id;
    public ELETTER Letter;
    public string Word;
    public ECHAPTER BelongChapter;
    public bool IsLearn;
}
