// The state ServerManager.prepareMatch waits for: a battle manager that is free (ServerBattleManager.State).
public static class ePrepareState
{
    public const ServerBattleManager.State IS_FREE = ServerBattleManager.State.Free;
}
