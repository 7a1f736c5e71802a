/*
 * Keeps player progress in a singleton created on first access to Instance. The progress covers
 * four baby-data strings and a rest time, both saved in PlayerPrefs, and the set of unlocked
 * letters, which is rebuilt from AllLetter's IsLearn flags. Init loads both PlayerPrefs values.
 * End drops the instance, so the next Instance access builds a fresh one. Letter queries walk
 * AllLetter's list in order and compare by chapter or by letter.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityFramework;

public class ProxyPlayer : ProxyBase
{
    private static ProxyPlayer _instance;
   
    private string _BabyDataKey = "BabyData";
    private string _restTimeKey = "RestTime";
    private List<string> _babyDataList;
    private int _restTime;
    /// <summary>
    /// Number of baby-data slots that SaveDatas writes and that InitBabyDataList creates empty.
    /// </summary>
    private static int LENGTH = 4;

    public ProxyPlayer()
        : base(EPROXYTYPE.ProxyPlayer)
    {
        UnLockLetter = new List<LetterData>();
    }
    public static ProxyPlayer Instance
    {

        get
        {
            if (_instance == null)
            {
                _instance = new ProxyPlayer();
            }
            return _instance;
        }
    }
    protected override void Init()
    {
        base.Init();
        InitBabyDataList();
        InitRestTime();
    }
    protected override void End()
    {
        base.End();
        _instance = null;
    }
    /// <summary>
    /// Saved data ends with a slash, so it splits into LENGTH + 1 parts: "a/b/c/d/" gives a, b, c,
    /// d and a trailing empty string. When no key is saved, the list starts as four empty strings.
    /// </summary>
    public void InitBabyDataList()
    {
        if (PlayerPrefs.HasKey(_BabyDataKey))
        {
            string originalData = PlayerPrefs.GetString(_BabyDataKey);
            string[] arr = originalData.Split('/');
            _babyDataList = new List<string>(arr);        
        }
        else
        {
            _babyDataList = new List<string>();
            for (int i = 0; i < LENGTH; i++)
            {
                _babyDataList.Add(string.Empty);
            }
        }
    }
    /// <summary>
    /// Keeps the given list itself and writes its first LENGTH entries, each followed by '/'. The
    /// list needs at least LENGTH entries. An entry that contains '/' splits into extra parts on
    /// the next load.
    /// </summary>
    public void SaveDatas(List<string> arr)
    {
        _babyDataList = arr;
        string newData = string.Empty;
        for (int i = 0; i < LENGTH; i++)
        {
            newData = newData + _babyDataList[i] + "/";
        }
        PlayerPrefs.SetString(_BabyDataKey, newData);
        PlayerPrefs.Save();
    }
    public List<string> BabyDataList
    {
        get
        {
            if (_babyDataList == null)
                this.InitBabyDataList();
            return _babyDataList;
        }
    }
    /// <summary>
    /// Removes only the saved key; the in-memory list keeps its values until InitBabyDataList runs
    /// again.
    /// </summary>
    public void DelDates()
    {
        PlayerPrefs.DeleteKey(_BabyDataKey);
    }
    #region 适龄
    private void InitRestTime()
    {
        if (PlayerPrefs.HasKey(_restTimeKey))
        {
            _restTime = PlayerPrefs.GetInt(_restTimeKey);
        }
        else
        {
            // -1 marks that no rest time was saved.
            _restTime = -1;
        }

    }
    public void Savetime(int time)
    {
        _restTime = time;
        PlayerPrefs.SetInt(_restTimeKey, _restTime);
        PlayerPrefs.Save();
        // Listeners get the value multiplied by 60, so a saved 5 is broadcast as 300.
        BroadcastManager.Broadcast<int>(EVENT_DEFINE.SEVENE_RESTIME0, _restTime * 60);
    }
    public int RestTime
    {
        get
        {
            return _restTime;
        }
    }
    /// <summary>
    /// As with DelDates, RestTime keeps its value after the key is removed.
    /// </summary>
    public void DelTime()
    {
        PlayerPrefs.DeleteKey(_restTimeKey);
    }
    #endregion

	#region 解锁字母
	private List<LetterData> UnLockLetter;

	private LetterPosData LetterPos;

	/// <summary>
	/// Replaces the unlocked list with every letter in AllLetter whose IsLearn is set, in
	/// AllLetter's order.
	/// </summary>
	public void InitUnLockLetter()
	{
		List<LetterData> memList = new List<LetterData> ();
		for (int i = 0; i < AllLetter.GetAllLetterData ().Count; i++) 
		{
			LetterData data = AllLetter.GetAllLetterData () [i];
			if (data.IsLearn)
				memList.Add (data);
		}
		UnLockLetter = memList;
		XMDebug.Log ("Init UnLockLetter >>>>>>");
	}

	public List<LetterData> GetUnLockLetterDatas()
	{
		return UnLockLetter;
	}

	public bool IsUnLockLetter(ELETTER eLETTER)
	{
		bool result = false;
		for (int i = 0; i < UnLockLetter.Count; i++) 
		{
			if (UnLockLetter[i].Letter == eLETTER) 
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public LetterData GetUnLockLetterData(ELETTER eLETTER)
	{
		LetterData result = null;
		for (int i = 0; i < UnLockLetter.Count; i++) 
		{
			if (UnLockLetter[i].Letter == eLETTER) {
				result = UnLockLetter[i];
				break;
			}
		}
		if (result == null)
		{
			XMDebug.Log ("找不到解锁字母",eLETTER);
		}
		return result;
	}

	/// <summary>
	/// Duplicates by letter are ignored. A letter that is added is also passed to
	/// AllLetter.UnLockLetter.
	/// </summary>
	public void AddUnLockLetterData(LetterData letterData)
	{
		bool state = true;
		for (int i = 0; i < UnLockLetter.Count; i++) 
		{
			if (UnLockLetter[i].Letter == letterData.Letter) 
			{
				state = false;
				break;
			}
		}
		if (state)
		{
			XMDebug.Log ("添加解锁字母",letterData.Letter);
			UnLockLetter.Add(letterData);
			AllLetter.UnLockLetter (letterData.Letter);
		}
	}

	/// <summary>
	/// Marks every letter as learned in AllLetter itself as well as in the unlocked list.
	/// </summary>
	public void UnLockAllLetter()
	{
		List<LetterData> memList = new List<LetterData> ();
		for (int i = 0; i < AllLetter.GetAllLetterData ().Count; i++) 
		{
			LetterData data = AllLetter.GetAllLetterData () [i];
			data.IsLearn = true;
			memList.Add (data);
		}
		UnLockLetter = memList;
	}

	/// <summary>
	/// Only empties the unlocked list. The IsLearn flags in AllLetter stay as they are, so
	/// InitUnLockLetter would restore the letters.
	/// </summary>
	public void LockAllLetter()
	{
		UnLockLetter = new List<LetterData> ();
	}

	/// <summary>
	/// Returns the first unlearned letter of the chapter in AllLetter order, or null when every
	/// letter of that chapter is learned.
	/// </summary>
	public LetterData GetChapterFirstNoLearnLetter(ECHAPTER eCHAPTER)
	{
		LetterData result = null;
		for (int i = 0; i < AllLetter.GetAllLetterData ().Count; i++) 
		{
			ECHAPTER dataChNum = AllLetter.GetLetterData (i).BelongChapter;
			if (eCHAPTER == dataChNum)
			{
				bool dataState = AllLetter.GetLetterData (i).IsLearn;
				if (!dataState)
				{
					result = AllLetter.GetLetterData (i);
					break;
				}
			}
		}
		return result;
	}

	public List<LetterData> GetLetterChapterList(ECHAPTER eCHAPTER)
	{
		List<LetterData> result = new List<LetterData> ();
		for(int i=0;i<AllLetter.GetAllLetterData ().Count;i++)
		{
			ECHAPTER dataChNum = AllLetter.GetLetterData (i).BelongChapter;
			if (eCHAPTER == dataChNum)
			{
				result.Add (AllLetter.GetLetterData (i));
			}
		}
		return result;
	}

	/// <summary>
	/// Picks uniformly among the candidates from RandomLetter and returns that letter's Id, or -1
	/// when there are none.
	/// </summary>
	public int RandomWrongLetterIndex()
	{
		List<LetterData> randomLetters = RandomLetter ();
		int result = -1;
		if (randomLetters.Count > 0) 
		{
			int randomIndex = Random.Range (0, randomLetters.Count);
			result = randomLetters [randomIndex].Id;
		}
		return result;
	}

	/// <summary>
	/// Collects at most one letter for each chapter value from 0 to 4: the first unlearned one. If
	/// only chapters 0 and 2 have unlearned letters, the list holds two entries.
	/// </summary>
	private List<LetterData> RandomLetter()
	{
		List<LetterData> lists = new List<LetterData> ();
		for (int i = 0; i < 5; i++) 
		{
			for (int j = 0; j < AllLetter.GetAllLetterData ().Count; j++) 
			{
				ECHAPTER dataChNum = AllLetter.GetLetterData (j).BelongChapter;
				if (i == (int)dataChNum)
				{
					bool dataState = AllLetter.GetLetterData (j).IsLearn;
					if (!dataState) 
					{
						lists.Add(AllLetter.GetLetterData (j));
						break;
					}
				}
			}
		}
		return lists;
	}

	/// <summary>
	/// Loaded from Resources on the first call and kept in LetterPos afterwards.
	/// </summary>
	public LetterPosData GetAllLetterPosData()
	{
		if (LetterPos == null) 
		{
			LetterPos = Resources.Load<LetterPosData> ("Data/LetterPos");
		} 
		return LetterPos;
	}

	public void SetLetterPosData(ELETTER eLETTER,Vector3 pos1,Vector3 pos2)
	{
	}

	//获取播放信息
	public LetterPos GetLetterPosData(ELETTER eLETTER)
	{
		// Indexes Data by the enum's integer value, so Data's order must match ELETTER.
		return GetAllLetterPosData ().Data [(int)eLETTER];
	}

	#endregion
}
