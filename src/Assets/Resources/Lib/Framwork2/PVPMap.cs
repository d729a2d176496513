using UnityEngine;

/// <summary>
/// The component of a PVP map scene: it names the level object, which RMDEMO_Client moves to the place the server
/// gave and starts the race on.
/// </summary>
public class PVPMap : SparkBehaviour
{
    public GameObject m_level;
}
