using UnityEngine;
using System.Collections;
using UnityFramework;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public static class CmdRequestData
{
    /// <summary>
    /// Status string that marks a successful response. It is compared with the envelope's "code" in
    /// TryGetResult and with "result" in RequestYizheZCode.
    /// </summary>
    private const string SUCCESSCODE = "200";
    /// <summary>
    /// Besides storing the ad, this fetches the small picture with no callback, so GetPic only
    /// loads that file from NetPicSavePath or downloads it there.
    /// </summary>
    public static void DecodeStartAd(HttpHandle handle)
    {
        if (handle != null)
        {
            Hashtable hash;
            if (handle.Result.TryGetResult(out hash))
            {
                if (hash == null)
                {
                    return;
                }
                ProxyNetData.Instance.StartAdInited = true;
                StartAdInfo info = new StartAdInfo();
                info.Title = hash["title"] as string;
                info.URL = hash["url"] as string;
                info.SmallPicURL = hash["small_pic"] as string;
                info.MiddlePicURL = hash["middle_pic"] as string;
                info.BigPicURL = hash["big_pic"] as string;
                info.GetPic(info.SmallPicURL, null);
                ProxyNetData.Instance.StartAd = info;
            }
        }
    }
    /// <summary>
    /// Fills three lists from the optional "ad", "recent" and "recommend" arrays. A missing key
    /// still replaces the stored list with an empty one, so entries from an earlier response are
    /// dropped. Ad entries carry a link type but no id. The other two kinds carry a numeric id plus
    /// description, click count and stat.
    /// </summary>
    public static void DecodeDiscover(HttpHandle handle)
    {
        if (handle != null)
        {
            Hashtable hash;
            if (handle.Result.TryGetResult(out hash))
            {
                List<DiscoveryInfo> ads = new List<DiscoveryInfo>();
                if (hash.ContainsKey("ad"))
                {
                    ArrayList adsArr = hash["ad"] as ArrayList;
                    for (int i = 0; i < adsArr.Count; i++)
                    {
                        Hashtable each = adsArr[i] as Hashtable;
                        DiscoveryInfo info = new DiscoveryInfo();
                        info.LinkType = each["type"] as string;
                        info.Title = each["title"] as string;
                        info.URL = each["url"] as string;
                        info.ImageURL = each["pic"] as string;
                        ads.Add(info);
                    }
                }
                ProxyNetData.Instance.DiscoveryAd = ads;

                List<DiscoveryInfo> news = new List<DiscoveryInfo>();
                if (hash.ContainsKey("recent"))
                {
                    ArrayList newsArr = hash["recent"] as ArrayList;
                    for (int i = 0; i < newsArr.Count; i++)
                    {
                        Hashtable each = newsArr[i] as Hashtable;
                        DiscoveryInfo info = new DiscoveryInfo();
                        // The id arrives as a JSON string, and int.Parse throws FormatException on
                        // text that is not an integer.
                        string id = each["id"] as string;
                        info.Id = int.Parse(id);
                        info.Title = each["title"] as string;
                        info.URL = each["url"] as string;
                        info.ImageURL = each["pic"] as string;
                        info.Info = each["desp"] as string;
                        info.ReadCount = each["click"] as string;
                        info.Stat = each["stat"] as string;
                        news.Add(info);
                    }
                }
                ProxyNetData.Instance.DiscoveryNew = news;

                List<DiscoveryInfo> hots = new List<DiscoveryInfo>();
                if (hash.ContainsKey("recommend"))
                {
                    ArrayList hotsArr = hash["recommend"] as ArrayList;
                    for (int i = 0; i < hotsArr.Count; i++)
                    {
                        Hashtable each = hotsArr[i] as Hashtable;
                        DiscoveryInfo info = new DiscoveryInfo();
                        string id = each["id"] as string;
                        info.Id = int.Parse(id);
                        info.Title = each["title"] as string;
                        info.URL = each["url"] as string;
                        info.ImageURL = each["pic"] as string;
                        info.Info = each["desp"] as string;
                        info.ReadCount = each["click"] as string;
                        info.Stat = each["stat"] as string;
                        hots.Add(info);
                    }
                }
                ProxyNetData.Instance.DiscoveryHot = hots;
            }
        }
    }

    /// <summary>
    /// Splits the "result" array into pages of six and stores page i's entries under
    /// DiscoveryValue[i]. The OPENDISCOVERVIEW broadcast is sent whenever the handle is non-null,
    /// even when the response failed and no page was written.
    /// </summary>
    public static void DecodeDiscoverList(HttpHandle handle)
    {
        if (handle != null)
        {
            ArrayList list;
            if (handle.Result.TryGetResult(out list))
            {
                // Float division comes before rounding up: 14 items give ceil(14 / 6.0) = 3 pages,
                // where integer division would give 2. An empty list gives 0 pages.
                int pageCount = Mathf.CeilToInt((list.Count / 6.0f));
                for (int i = 0; i < pageCount; i++)
                {
                    int start = i * 6;
                    // The last page is clamped to the end of the list; for 14 items the pages
                    // cover indexes 0-5, 6-11 and 12-13.
                    int end = start + 6;
                    if (end > list.Count)
                    {
                        end = list.Count;
                    }
                    List<DiscoveryInfo> infos = new List<DiscoveryInfo>();
                    for (int j = start; j < end; j++)
                    {
                        Hashtable each = list[j] as Hashtable;
                        DiscoveryInfo info = new DiscoveryInfo();
                        string id = each["id"] as string;
                        info.Id = int.Parse(id);
                        info.Title = each["title"] as string;
                        info.URL = each["url"] as string;
                        info.ImageURL = each["pic"] as string;
                        info.Info = each["desp"] as string;
                        info.ReadCount = each["click"] as string;
                        info.Stat = each["stat"] as string;
                        infos.Add(info);
                    }
                    ProxyNetData.Instance.DiscoveryValue[i] = infos;
                }
            }
            BroadcastManager.Broadcast(EVENT_DEFINE.OPENDISCOVERVIEW);
        }
    }

    /// <summary>
    /// The Inited flag is set before any field is read. The info is stored before GetPic(null)
    /// runs, which loads or downloads the "pic" image without a callback and does nothing when
    /// "pic" is absent.
    /// </summary>
    public static void DecodePopAd(HttpHandle handle)
    {
        if (handle != null)
        {
            Hashtable hash;
            if (handle.Result.TryGetResult(out hash))
            {
				ProxyNetData.Instance.PopAdInited = true;
                PopAdInfo info = new PopAdInfo();
                info.adType=hash["type"] as string;
                info.Title = hash["title"] as string;
                info.URL = hash["url"] as string;
                info.ImageURL = hash["pic"] as string;
                info.imagetype = hash["pic_type"] as string;
				info.VideoURL = hash["video"] as string;
                string ptime = hash["show_time"] as string;
                float time =1;
                // TryParse sets its out value to 0 on failure, so a missing or bad show_time is given
                // the default 1 again.
                if (!float.TryParse(ptime, out time)) time = 1;
                info.time = time;
                string ppnum = hash["daily_show_number"] as string;
                int pnum =1;
                // Likewise a bad daily_show_number gives 1.
                if (!int.TryParse(ppnum, out pnum)) pnum = 1;
                info.number = pnum;
                ProxyNetData.Instance.PopAdInfo = info;
				info.GetPic(null);
            }
        }
    }

    /// <summary>
    /// GetPic here loads or downloads the shared image into NetPicSavePath, which is where
    /// ShareInfo.ImagePath later points for the same ImageURL.
    /// </summary>
    public static void DecodeShare(HttpHandle handle)
    {
        if (handle != null)
        {
            Hashtable hash;
            if (handle.Result.TryGetResult(out hash))
            {
                ProxyNetData.Instance.ShareDataInited = true;
                ShareInfo info = new ShareInfo();
                info.Title = hash["title"] as string;
                info.URL = hash["url"] as string;
                info.ImageURL = hash["pic"] as string;
                info.Info = hash["desp"] as string;
                info.GetPic(info.ImageURL, null);
                ProxyNetData.Instance.ShareData = info;
            }
        }
    }

    /// <summary>
    /// Force is true only when "force" is exactly the string "1"; "0", "true" or any other text
    /// gives false.
    /// </summary>
    public static void DecodeVerUpdate(HttpHandle handle)
    {
        if (handle != null)
        {
            Hashtable hash;
            if (handle.Result.TryGetResult(out hash))
            {
                ProxyNetData.Instance.VerUpdateInited = true;
                VerUpInfo info = new VerUpInfo();
                info.URL = hash["url"] as string;
                info.Version = hash["version"] as string;
                info.Force = (hash["force"] as string).Equals("1");
                info.Intro = hash["desp"] as string;
                ProxyNetData.Instance.verUpInfo = info;
            }
        }
    }

    /// <summary>
    /// Only the first entry of the "aboutus" array is used, as the page image. Both QR code URLs
    /// come from the nested "qrcode" object.
    /// </summary>
    public static void DecodeAboutUs(HttpHandle handle)
    {
        if (handle != null)
        {
            Hashtable hash;
            if (handle.Result.TryGetResult(out hash))
            {
                ProxyNetData.Instance.AboutUsInited = true;
                AboutusInfo info = new AboutusInfo();

                Hashtable qrcode = hash["qrcode"] as Hashtable;
                ArrayList aboutus = hash["aboutus"] as ArrayList;

                info.DownLoadQRURL = qrcode["app_download_url"] as string;
                info.WechatQRURL = qrcode["wechat"] as string;
                info.Page1ImageUrl = aboutus[0] as string;

                ProxyNetData.Instance.AboutusInfo = info;
            }
        }
    }

    /// <summary>
    /// Builds one App per element of the "app" array and adds each to the AppRecommend's own apps
    /// list. daily_show_number goes through Convert.ToInt32, which returns 0 for a missing value
    /// and throws on non-numeric text.
    /// </summary>
    public static void DecodeAppRecommend(HttpHandle handle)
    {
        if (handle != null)
        {

            Hashtable hash;
            if (handle.Result.TryGetResult(out hash))
            {
                ProxyNetData.Instance.AppRecommendInited = true;
                AppRecommend info = new AppRecommend();
                info.subTitle = hash["subtitle"] as string;
                info.showNumber = System.Convert.ToInt32(hash["daily_show_number"] as string);
                ArrayList apps = hash["app"] as ArrayList;
                for (int i = 0; i < apps.Count; i++)
                {
                    Hashtable ht = apps[i] as Hashtable;
                    string iconstate = ht["icon"] as string;
                    NETWORKSTATE netstate = NETWORKSTATE.None;
                    // Maps the "icon" tag to a NETWORKSTATE. Any value other than "new", "hot" or
                    // "rec", including a missing one, leaves None.
                    switch (iconstate)
                    {
                        case "new":
                            netstate = NETWORKSTATE.New;
                            break;
                        case "hot":
                            netstate = NETWORKSTATE.Hot;
                            break;
                        case "rec":
                            netstate = NETWORKSTATE.Rec;
                            break;
                        default:
                            break;
                    }
                    App app = new App();
                    app.Title = ht["title"] as string;
                    app.URL = ht["url"] as string;
                    app.ImageURL = ht["pic"] as string;
                    app.state = netstate;
                    app.packageName = ht["package_name"] as string;
                    app.Info = ht["desp"] as string;
                    info.apps.Add(app);
                }
                ProxyNetData.Instance.appRecommend = info;
            }
        }
    }
    /// <summary>
    /// Each of the four switches is on only when its field is the string "1". The keys map as
    /// follows: dong_hua_cheng to AnimCityShow, discovery to DiscoveryShow, parent_center_app_rec
    /// to ParentCenterAppShow and app_popup_rec to MoreAppShow.
    /// </summary>
    public static void DecodeParentCenterShow(HttpHandle handle)
    {
        if (handle != null)
        {
            Hashtable hash;
			if (handle.Result.TryGetResult(out hash))
			{				
				ProxyNetData.Instance.NavigationInited = true;
				Navigation info = new Navigation ();

				string animCity = hash["dong_hua_cheng"] as string;
				string discovery = hash["discovery"] as string;
				string navapprecommend = hash["parent_center_app_rec"] as string;
				string appPopup = hash["app_popup_rec"] as string;

				info.AnimCityShow = animCity.ToString () ==  "1";
				info.DiscoveryShow = discovery.ToString () ==  "1";
				info.ParentCenterAppShow = navapprecommend.ToString () ==  "1";
				info.MoreAppShow = appPopup.ToString() == "1";
				ProxyNetData.Instance.navigation = info;
			}
			
        }
    }

	/// <summary>
	/// Reads its own envelope instead of going through TryGetResult: here the status sits in
	/// "result" and the payload in "code". ReceiveZCode is called for every response that parses to
	/// an object. It gets the code value only for status 200 or 4002 and an empty string otherwise.
	/// A handle whose state is not SUCCESS goes to NetworkManager.HttpAction instead.
	/// </summary>
	public static void RequestYizheZCode(HttpHandle handle)
	{
		if(handle != null)
		{
			if(handle.State == EHTTPHANDLESTATE.SUCCESS)
			{
				string jisnstr = Decode (handle.Result);
				XMDebug.Log (jisnstr);
				Hashtable hash = MiniJSON.jsonDecode(jisnstr) as Hashtable;
				if (hash != null) 
				{
					string resultCode = hash ["result"] as string;
					string zcode = string.Empty;
					XMDebug.Log(resultCode);
					if (resultCode.Equals (SUCCESSCODE) || resultCode.Equals("4002")) 
					{
						zcode = hash["code"] as string;
					}
					ProxyNetData.Instance.ReceiveZCode(resultCode,zcode);
				}	
			}
			else
			{
				NetworkManager.Instance.HttpAction(handle);
			}
		}
	}

    /// <summary>
    /// Returns true only when sourceData is a string that parses to a JSON object whose "code"
    /// equals SUCCESSCODE and whose "result" is an object. Any exception, such as a non-string
    /// source or a missing "code", is logged and becomes false. On a false return hash may still
    /// hold the whole parsed envelope, for example when the code is not 200, so callers read hash
    /// only after true.
    /// </summary>
    private static bool TryGetResult(this object sourceData,out Hashtable hash)
    {
        bool state = false;
        hash = null;
        try
        {
            string szResult = (string)sourceData;
            szResult = Decode(szResult);
            hash = MiniJSON.jsonDecode(szResult) as Hashtable;
            if (hash != null)
            {
                string resultCode = hash["code"] as string;
                if (resultCode.Equals(SUCCESSCODE))
                {
                    if (hash.ContainsKey("result"))
                    {
                        // The out value is replaced by the inner "result" object; if that is not a
                        // Hashtable, hash becomes null and false is returned.
                        hash = hash["result"] as Hashtable;
                        state = hash != null;
                    }
                }
            }
            return state;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            state = false;
            return state;
        }
    }

    /// <summary>
    /// Makes the same envelope checks as the Hashtable overload, but true is returned as soon as
    /// "result" exists. list is whatever that value casts to, so a payload that is not an array
    /// gives true with a null list.
    /// </summary>
    private static bool TryGetResult(this object sourceData,out ArrayList list)
    {
        bool state = false;
        list = null;
        try
        {
            string szResult = (string)sourceData;
            szResult = Decode(szResult);
            Hashtable hash = MiniJSON.jsonDecode(szResult) as Hashtable;
            if (hash != null)
            {
                string resultCode = hash["code"] as string;
                if (resultCode.Equals(SUCCESSCODE))
                {
                    if (hash.ContainsKey("result"))
                    {
                        state = true;
                        list = hash["result"] as ArrayList;
                    }
                }
            }
            return state;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            state = false;
            return state;
        }

    }

    public static string Decode(string s)
    {
        if (s != null)
        {
            // An escaped quote or backslash stays escaped, so the JSON around it still parses.
            string ss = System.Text.RegularExpressions.Regex.Replace(s, @"\\u([0-9a-f]{4})", m => m.Groups[1].Value == "0022" || m.Groups[1].Value == "005c" ? m.Value : System.Convert.ToChar(System.Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            System.Console.WriteLine(ss);
            return ss;
        }
        return s;
    }
}
