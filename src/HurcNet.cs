/*
 * Links a storm's HurcUpdate to Photon. On instantiation it reads the storm number and the north
 * flag. On each serialization tick the owner writes position, wind speed and colour, and other
 * clients read them in the same order.
 */
using UnityEngine;

/// <summary>
/// 飓风 - 网络脚本
/// PhotonView 组件提供了网络收发功能，本脚本进行传输的位置处理
/// </summary>
public class HurcNet : Photon.PunBehaviour, IPunObservable
{
    public HurcUpdate hurcUpdate;

	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}

    // 重写IPunCallbacks中对实例化的回调方法
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Index 0 must be an int and index 1 a bool, or the casts throw.
        hurcUpdate.hurcNO = (int)photonView.instantiationData[0];
        hurcUpdate.isInitNorth = (bool)photonView.instantiationData[1];
    }

    // 重写IPunObservable中serialize方法，实现消息数据的序列化传输
    void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Reads must match the write order exactly: position, wind speed, then colour.
        if (stream.isWriting)
        {
            // 本地客户端操控的玩家对象，将它的位置信息，通过stream进行数据传输
            stream.SendNext(hurcUpdate.posInEarth);
            stream.SendNext(hurcUpdate.windSpeed);
            stream.SendNext(hurcUpdate.hurcProperty);

        }
        else {
            // 远端玩家对象，将stream接收到的位置信息，赋予给本地副本对象
            hurcUpdate.netPosition = (Vector3)stream.ReceiveNext();
            hurcUpdate.setWindSpeed((float)stream.ReceiveNext());
            hurcUpdate.setHurcProperty((Vector3)stream.ReceiveNext());

        }
    }
}
