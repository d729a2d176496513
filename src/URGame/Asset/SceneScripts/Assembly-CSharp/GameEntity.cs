/*
 * Base entity whose overridable Start coroutine returns null by default.
 */
using UnityEngine;
using System.Collections;

public class GameEntity : SparkBehaviour {

    protected virtual IEnumerator Start()
    {
        return null;
    }
}
