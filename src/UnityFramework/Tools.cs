using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityFramework
{
    /// <summary>
    /// Marks singletons that run their set-up (OnSingletonInit) once when first created.
    /// </summary>
    public interface ISingleton
    {
    }

    public static class XMDebug
    {
        public static void Log(params object[] args)
        {
            Debug.Log(string.Join(" ", args));
        }

        public static void LogError(params object[] args)
        {
            Debug.LogError(string.Join(" ", args));
        }
    }

    public static class FileTool
    {
        public static string GetFullPath(string dir, string name)
        {
            return Path.Combine(dir, name);
        }

        public static bool ExistsFile(string path)
        {
            return File.Exists(path);
        }

        public static void CreateDirectory(string dir)
        {
            Directory.CreateDirectory(dir);
        }

        public static void DeleteFile(string dir, string name)
        {
            string path = GetFullPath(dir, name);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The picture saved at dir/name, or null when there is no such file. A file that is no
        /// picture gives a texture of width 0 (the callers then delete it and download again).
        /// </summary>
        public static Texture2D LoadTextureFile(string dir, string name)
        {
            string path = GetFullPath(dir, name);
            if (!File.Exists(path))
            {
                return null;
            }
            Texture2D tex = new Texture2D(2, 2);
            if (!tex.LoadImage(File.ReadAllBytes(path)))
            {
                return new Texture2D(0, 0);
            }
            return tex;
        }
    }

    public static class GameObjectTool
    {
        /// <summary>
        /// Drops the "(Clone)" that Instantiate appends to the name.
        /// </summary>
        public static void ReplaceNameWithoutClone(this Transform t)
        {
            t.name = t.name.Replace("(Clone)", "");
        }
    }

    /// <summary>
    /// XML数据基类: GetXmlFromPath reads Resources/Xml/&lt;name&gt; and hands each entry of its root
    /// element to DataToMyClass.
    /// </summary>
    public class DataBasicXml
    {
        protected void GetXmlFromPath(string name)
        {
            TextAsset text = Resources.Load<TextAsset>("Xml/" + name);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text.text);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    DataToMyClass(node);
                }
            }
        }

        /// <summary>
        /// Each subclass turns one entry into its own data.
        /// </summary>
        protected virtual void DataToMyClass(XmlNode node)
        {
        }
    }
}

/// <summary>
/// Downloads kept under the persistent data folder.
/// </summary>
public static class Define_Path
{
    public static string ApkPath
    {
        get
        {
            return Application.persistentDataPath + "/Apk/";
        }
    }

    public static string NetPicSavePath
    {
        get
        {
            return Application.persistentDataPath + "/NetPic/";
        }
    }
}

/// <summary>
/// A button that, once held for PressDelay seconds, sends onPress every frame until it is let go;
/// letting go sends onRelease.
/// </summary>
public class RepeatButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    const float PressDelay = 0.5f;

    public UnityEvent onPress = new UnityEvent();
    public UnityEvent onRelease = new UnityEvent();

    bool _down;
    float _downTime;

    public void OnPointerDown(PointerEventData eventData)
    {
        _down = true;
        _downTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_down)
        {
            return;
        }
        _down = false;
        onRelease.Invoke();
    }

    void Update()
    {
        if (_down && Time.time - _downTime >= PressDelay)
        {
            onPress.Invoke();
        }
    }
}
