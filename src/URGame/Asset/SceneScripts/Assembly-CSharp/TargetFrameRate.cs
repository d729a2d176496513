using UnityEngine;

public class TargetFrameRate : MonoBehaviour
{
    public int FrameRate = 30;

    void Start()
    {
        Application.targetFrameRate = FrameRate;
    }
}
