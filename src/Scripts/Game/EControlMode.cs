namespace RalbeTia.GameConfig
{
    /// <summary>
    /// Values of UserConfig.ControlMode: 0 (the first setting, UserConfig.PlayerControlMode.Right) is the drag stick
    /// layout, where the battle panel shows the drag area.
    /// </summary>
    public static class EControlMode
    {
        public const int EJoyStick = (int)UserConfig.PlayerControlMode.Right;
    }
}
