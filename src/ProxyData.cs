/*
 * Data classes filled from server responses, most of them derived from RecommendInfo.
 * RecommendInfo adds per-instance image caching. GetPic serves a picture from NetPicSavePath when
 * the file is already there. Otherwise it queues the callback and requests a download. When the
 * download completes, RequestPic loads the file and runs the queued callbacks.
 */
using UnityEngine;
using UnityFramework;
using System.Collections.Generic;

//网络相关
public class RecommendInfo
{
    public int Id;
    public int Type;
    public string Title;
    public string Info;
    public string ReadCount;
    public string ImageURL;
	public string VideoURL;
    public bool IsNew;
    public string URL;
    /// <summary>
    /// Callbacks waiting for a download, keyed by file name. Several requests for the same file are
    /// combined into one multicast delegate, and all of them run once the file arrives.
    /// </summary>
    private Dictionary<string, Callback<Texture2D>> _loadPicCallBack = new Dictionary<string, Callback<Texture2D>>();

    public void GetPic(Callback<Texture2D> callBack)
    {
        if (ImageURL == null)
        {
            if (callBack != null)
            {
                callBack.Invoke(null);
            }
            return;
        }
        GetPic(this.ImageURL, callBack);
    }

    /// <summary>
    /// The cache key is the last path segment of the url, so "pics/ad/banner.png" is stored as
    /// banner.png and two urls ending in the same name share one file. A file that loads with width
    /// 0 is deleted, and the method calls itself, which downloads it again.
    /// </summary>
    public void GetPic(string url, Callback<Texture2D> callBack)
    {
        string[] splits = url.Split('/');
        if (splits.Length > 0)
        {
            string finalName = splits[splits.Length - 1];
            Texture2D tex = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, finalName);
            if (tex != null)
            {
                if (tex.width != 0)
                {
                    if (callBack != null)
                    {
                        callBack.Invoke(tex);
                    }
                }
                else
                {
                    FileTool.DeleteFile(Define_Path.NetPicSavePath, finalName);
                    GetPic(url, callBack);
                }
            }
            else
            {
                if (callBack != null)
                {
                    if (_loadPicCallBack.ContainsKey(finalName))
                    {
                        _loadPicCallBack[finalName] += callBack;
                    }
                    else
                    {
                        _loadPicCallBack.Add(finalName, callBack);
                    }
                }
                // A download is requested on every cache miss, even when callbacks for the same
                // file are already waiting.
                NetworkManager.Instance.HttpLoadFileAction(url, Define_Path.NetPicSavePath, finalName, false, RequestPic);
            }
        }
        else
        {
            if (callBack != null)
            {
                callBack.Invoke(null);
            }
        }
    }

    /// <summary>
    /// If handle is null, the callbacks stay queued and only an error is logged.
    /// </summary>
    void RequestPic(HttpHandle handle)
    {
        if (handle != null)
        {
            Texture2D tex = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, handle.FileName);
            if (_loadPicCallBack.ContainsKey(handle.FileName))
            {
                _loadPicCallBack[handle.FileName].Invoke(tex);
                _loadPicCallBack.Remove(handle.FileName); 
            }			
            Debug.Log("Get Pic Success");
        }
        else
        {
            Debug.LogError("加载图片失败 URL = " + ImageURL);
        }
    }
}
//发现
public class DiscoveryInfo : RecommendInfo
{
    public string InsideUrl;
    public string LinkType;
    public string Stat;
}
//家长中心
public class ParentCenter : RecommendInfo
{
    public string Icon;
}

//应用启动广告
public class StartAdInfo : RecommendInfo
{
    public string SmallPicURL;
    public string MiddlePicURL;
    public string BigPicURL;
}

public class ShareInfo : RecommendInfo
{
    /// <summary>
    /// Uses the same last-segment naming as GetPic and appends it straight to NetPicSavePath, so
    /// the path names the file GetPic caches.
    /// </summary>
    public string ImagePath()
    {
        string[] splits = ImageURL.Split('/');
        if (splits.Length > 0)
        {
            string finalName = splits[splits.Length - 1];
            return Define_Path.NetPicSavePath + finalName;
        }
        return string.Empty;
    }
}

//右上角导航条
public class NavInfo : RecommendInfo
{
    public bool isshow; //是否显示导航条
}


//弹层广告
public class PopAdInfo : RecommendInfo
{
    public string imagetype;
    /// <summary>
    /// time and number come from show_time and daily_show_number. DecodePopAd sets each to 1 when
    /// its value does not parse.
    /// </summary>
    public float time;
    public int number;
    public string adType;
}
//应用升级
public class VerUpInfo
{
    public string URL;
    public string Version;
    public bool Force;
    public string Intro;
}
public class Navigation
{
    public bool ParentCenterAppShow;
    public bool AnimCityShow;
    public bool DiscoveryShow;
    public bool MoreAppShow;
}
public class AboutusInfo : RecommendInfo
{
    public string Page1ImageUrl;
    public string DownLoadQRURL;
    public string WechatQRURL;
}
public class AppRecommend : RecommendInfo
{
    public string subTitle;
    public int showNumber;
    public List<App> apps = new List<App>();
}
public class App : RecommendInfo
{
    public NETWORKSTATE state;
    public string packageName;
}
