using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace UnityFramework
{
    /// <summary>
    /// 资源加载状态. The steps and screens test "loaded" under five names: they are one value.
    /// </summary>
    public enum EASSETSTAGE
    {
        None,
        Loading,
        EASSETSTAGE_ASSET_DONE,
        FINISH = EASSETSTAGE_ASSET_DONE,
        COMPLETE = EASSETSTAGE_ASSET_DONE,
        OBJECTLOADED = EASSETSTAGE_ASSET_DONE,
        Finsh = EASSETSTAGE_ASSET_DONE,
    }

    /// <summary>
    /// One bundle request: the assets AssetNameList of the bundle Bundle, loaded into AssetObjectDic.
    /// </summary>
    public class AssetItem
    {
        public string Bundle { get; private set; }
        public List<string> AssetNameList { get; private set; }
        public Dictionary<string, Object> AssetObjectDic { get; private set; }
        public EASSETSTAGE AssetStage { get; internal set; }
        internal Callback<AssetItem> OnFinish;

        public AssetItem(string bundle, string[] assetNames)
        {
            Bundle = bundle;
            AssetNameList = new List<string>(assetNames);
            AssetObjectDic = new Dictionary<string, Object>();
        }

        /// <summary>
        /// Whether the bundle may come from a downloaded update: every bundle here ships with the game,
        /// so it changes nothing.
        /// </summary>
        public AssetItem SetHotUpdate(bool hotUpdate)
        {
            return this;
        }

        /// <summary>
        /// onFinish gets the item when the load ends. The game passes no progress or error callback.
        /// </summary>
        public AssetItem SetFinishCallBack(Callback<AssetItem> onFinish, Callback<float> onProgress = null, Callback<string> onError = null)
        {
            OnFinish = onFinish;
            return this;
        }
    }

    /// <summary>
    /// 资源管理: a bundle is the folder Resources/&lt;bundle&gt;; its assets load on the next frame,
    /// as sounds/ audio, uitexture/ textures, Video/ video and the rest prefabs.
    /// </summary>
    public class ResourcesManager : MonoBehaviour
    {
        static ResourcesManager _instance;

        public static ResourcesManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("ResourcesManager").AddComponent<ResourcesManager>();
                }
                return _instance;
            }
        }

        public void Load(AssetItem item)
        {
            item.AssetStage = EASSETSTAGE.Loading;
            StartCoroutine(LoadAssets(item));
        }

        /// <summary>
        /// Lets go of the loaded objects (the callers keep the ones they took).
        /// </summary>
        public void UnLoad(AssetItem item)
        {
            item.AssetObjectDic.Clear();
            item.AssetStage = EASSETSTAGE.None;
        }

        IEnumerator LoadAssets(AssetItem item)
        {
            yield return null;
            string folder = item.Bundle.Split('/')[0].ToLower();
            bool failed = false;
            for (int i = 0; i < item.AssetNameList.Count; i++)
            {
                string path = item.Bundle + "/" + item.AssetNameList[i];
                Object asset;
                if (folder == "sounds")
                {
                    asset = Resources.Load<AudioClip>(path);
                }
                else if (folder == "uitexture")
                {
                    asset = Resources.Load<Texture2D>(path);
                }
                else if (folder == "video")
                {
                    asset = Resources.Load<VideoClip>(path);
                }
                else
                {
                    asset = Resources.Load<GameObject>(path);
                }
                if (asset == null)
                {
                    failed = true;
                }
                else
                {
                    item.AssetObjectDic[item.AssetNameList[i]] = asset;
                }
            }
            item.AssetStage = failed ? EASSETSTAGE.None : EASSETSTAGE.EASSETSTAGE_ASSET_DONE;
            if (item.OnFinish != null)
            {
                item.OnFinish(item);
            }
        }
    }
}
