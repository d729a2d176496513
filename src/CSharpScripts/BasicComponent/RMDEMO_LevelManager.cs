/*
 * Loads a level prefab by name from Resources under Client/Level/, clones it into the scene, and
 * puts every object under the first tile map's parent on the Ground layer. The clone is kept in
 * level, returned, and exposed through loadedLevel, and UnLoadLevel destroys it and clears the
 * field.
 */
using UnityEngine;
using Spark;

public class RMDEMO_LevelManager
{
    public GameObject loadedLevel
    {
        get { return level; }
    }

    private GameObject level;

    private string prefabPath = "Client/Level/";


    public GameObject loadLevel(string levelName)
    {
        float tStartTime = Time.realtimeSinceStartup;
        level = Resources.Load<GameObject>(prefabPath + levelName);

        level = GameObject.Instantiate(level) as GameObject;
        SparkLog.Log("Instantiate took " + (Time.realtimeSinceStartup - tStartTime));
        tk2dTileMap[] tTms = level.GetComponentsInChildren<tk2dTileMap>();
        // The first tile map found is used, so the prefab needs at least one tk2dTileMap.
        Transform[] tTtfs = tTms[0].transform.parent.GetComponentsInChildren<Transform>();
        int tDesL = LayerMask.NameToLayer("Ground");
        foreach (Transform tTtf in tTtfs)
        {
            tTtf.gameObject.layer = tDesL;
        }
        SparkLog.Log("RebuildMap took " + (Time.realtimeSinceStartup - tStartTime));
        return level;
    }

    public void UnLoadLevel()
    {
        if (level != null)
        {
            GameObject.Destroy(level);
            level = null;
        }
    }
}
