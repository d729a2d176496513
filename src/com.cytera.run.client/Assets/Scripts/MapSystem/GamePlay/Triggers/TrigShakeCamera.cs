/*
 * When a Player first triggers it, this copies its shake settings onto the shared ProCamera2DShake
 * instance and calls Shake once. The settings are written to the shared instance, so they stay in
 * place for any later Shake call elsewhere.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class TrigShakeCamera : TrigFunBase
{
    public Vector2 Strength = new Vector2(10, 10);

    /// <summary>
    /// Range attributes only limit the inspector sliders. Values assigned from code are not clamped
    /// before they reach the shake instance.
    /// </summary>
    [Range(0.02f, 3.0f)]
    public float Duration = 0.5f;

    [Range(1, 100)]
    public int Vibrato = 10;

    [Range(0, 1)]
    public float Randomness = 0.1f;

    [Range(0, 0.5f)]
    public float Smoothness = 0.1f;

    [Range(0, 360)]
    public float InitialAngle;
    public bool UseRandomInitialAngle = true;
    public Vector3 Rotation;
    public bool IgnoreTimeScale;

    public override void DoTrigFun()
    {
        if (isExecuted)
        {
            return;
        }

        base.DoTrigFun();

        ProCamera2DShake.Instance.Duration = Duration;
        ProCamera2DShake.Instance.Strength = Strength;
        ProCamera2DShake.Instance.Vibrato = Vibrato;
        ProCamera2DShake.Instance.Randomness = Randomness;
        ProCamera2DShake.Instance.Smoothness = Smoothness;
        ProCamera2DShake.Instance.InitialAngle = InitialAngle;
        ProCamera2DShake.Instance.UseRandomInitialAngle = UseRandomInitialAngle;
        ProCamera2DShake.Instance.Rotation = Rotation;
        ProCamera2DShake.Instance.IgnoreTimeScale = IgnoreTimeScale;

        ProCamera2DShake.Instance.Shake();

    }

}
