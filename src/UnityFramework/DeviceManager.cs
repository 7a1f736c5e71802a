/*
 * Tracks which kind of network the device can reach. Unity's reachability is mapped to three
 * states, the singleton component polls it every frame, and a change is broadcast on
 * Protocal.Network with the previous and the new state. Listeners of ENetwork_Type_Changed and
 * ENETWORKMESSAGE.StateChanged receive the same broadcast.
 */
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// 网络状态；“无网络”一个值三个名字
    /// </summary>
    public enum ENETWORKTYPE
    {
        E_NONET,
        NONET = E_NONET,
        None = E_NONET,
        SPNet,
        NMNet_WIFI,
    }

    /// <summary>
    /// 设备信息
    /// </summary>
    public class DeviceInfo
    {
        public string Model;
        public string OSVersion;
    }

    /// <summary>
    /// 设备管理器：每帧查看网络状态，变化时广播（上一个状态，当前状态）
    /// </summary>
    public class DeviceManager : MonoBehaviour
    {
        static DeviceManager _instance;

        public static DeviceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("DeviceManager").AddComponent<DeviceManager>();
                    // The starting state is read here, before the first Update, so no change is
                    // broadcast for the state the device already has at startup.
                    _instance.NetworkStage = ReadNetworkStage();
                    _instance.CurrentDevice = new DeviceInfo { Model = SystemInfo.deviceModel, OSVersion = SystemInfo.operatingSystem };
                }
                return _instance;
            }
        }

        public ENETWORKTYPE NetworkStage { get; private set; }

        public DeviceInfo CurrentDevice { get; private set; }

        void Update()
        {
            CheckNetworkStage();
        }

        public void CheckNetworkStage()
        {
            ENETWORKTYPE current = ReadNetworkStage();
            if (current != NetworkStage)
            {
                ENETWORKTYPE last = NetworkStage;
                NetworkStage = current;
                // NetworkStage is updated before the broadcast, so a listener that reads it sees
                // current. Listeners must be registered as Callback<ENETWORKTYPE, ENETWORKTYPE> to
                // receive both arguments.
                BroadcastManager.Broadcast<ENETWORKTYPE, ENETWORKTYPE>(Protocal.Network, last, current);
            }
        }

        static ENETWORKTYPE ReadNetworkStage()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return ENETWORKTYPE.SPNet;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return ENETWORKTYPE.NMNet_WIFI;
                default:
                    return ENETWORKTYPE.E_NONET;
            }
        }
    }
}
