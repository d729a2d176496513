// A script of a prefab that is instantiated over the network (RMDEMO_Client, ServerBattleManager): it reads the
// creation data the instantiating side wrote into the stream.
public interface INetworkInstantiatedCallback
{
    void OnNetworkInst(uLink.BitStream ps);
}
