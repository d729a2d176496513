/*
 * Camera pan for a chase mode. On start it moves the player's CameraHolder from the player toward
 * the first non-player hero over about two seconds, then calls onMoveToAiFinish. ResetCameraPos
 * pans it back to where it began. DelayMove splits the distance into equal per-frame steps sized
 * from the first frame's deltaTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SparkGen = Spark;
using UnityEngine;

public class GoAfterMode : SparkBehaviour {
    Vector3 initCameraPos;
    Transform playerTran;
    public Action onMoveToAiFinish;

    void Start () {
        playerTran = Player.Instance.cachedTransform.Find("CameraHolder");
        initCameraPos = playerTran.position;

        // Copying the list lets the player be removed without touching the manager's list;
        // heros[0] is then the first other hero.
        List<Hero> heros = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
        if (heros.Contains(Player.Instance)) {
            heros.Remove(Player.Instance);
        }

        StartCoroutine(DelayMove(Player.Instance.cachedTransform.position, heros[0].cachedTransform.position, onMoveToAiFinish));
	}

    public virtual void ResetCameraPos() {
        StartCoroutine(DelayMove(playerTran.position, initCameraPos, null));
    }

    IEnumerator DelayMove(Vector3 from, Vector3 to, Action onMoveFinish) {

        float distance = (to - from).magnitude;
        // Example: at a deltaTime of 0.02 this gives 100 steps, each one hundredth of the
        // distance.
        int count = (int)(2f / Time.deltaTime);
        float moveDisPer = distance*Time.deltaTime / 2f;
        Vector2 moveForward = (to - from).normalized;
        for (int i = 0; i < count; i++) {
            playerTran.Translate(moveForward * moveDisPer);
            yield return new WaitForEndOfFrame();
        }

        if (onMoveFinish != null) {
            onMoveFinish();
        }
    }
}
