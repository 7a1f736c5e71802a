/*
 * Lazily created singleton that holds parsed shape data and builds it in a coroutine while
 * reporting progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// XML管理器
    /// </summary>
    public class XmlManager : ISingleton
    {
        static XmlManager _instance;

        ShapeXToData _shapeData;


        private XmlManager()
        {
        }

        public static XmlManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new XmlManager();
                    _instance.OnSingletonInit();
                }
                return _instance;
            }
        }

        public void OnSingletonInit()
        {
        }

        /// <summary>
        /// Runs as a coroutine. It creates the shape data on its first step, reports 0.5 and then 1
        /// after two fixed-update waits, and reports 1 once more. progress must not be null.
        /// </summary>
        public IEnumerator WaitParseXml(Callback<float> progress)
        {
            float count = 2f;
            int progressVal = 0;

            _shapeData = new ShapeXToData();
            
            yield return new WaitForFixedUpdate();
            
            progress(++progressVal / count);
            
            yield return new WaitForFixedUpdate();
            
            progress(++progressVal / count);
            
            progress(1);

            yield return null;
        }


        /// <summary>
        /// Null until WaitParseXml has started running.
        /// </summary>
        public ShapeXToData ShapeData
        {
            get { return _shapeData; }
        }
    }
}
