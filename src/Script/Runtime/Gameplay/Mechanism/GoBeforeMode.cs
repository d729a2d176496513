/*
 * Chase mode in which the player must stay ahead of an AI. ResetCameraPos starts the pan back,
 * then picks the first non-player hero as the chaser, which starts the checks in Update. If the AI
 * comes within 3 units behind the player, or passes them, the player loses control and the AI
 * flies straight to them. The game then loads the menu scene and shows the PVE lose menu.
 */
using System;
using System.Collections.Generic;
using SparkGen = Spark;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GoBeforeMode : GoAfterMode
{
    const float MIN_DIS = 3.0f;
    Hero ai;
    Hero player;
    bool isCatched;

    public override void ResetCameraPos() {
        base.ResetCameraPos();

        List<Hero> heros = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
        if (heros.Contains(Player.Instance))
        {
            heros.Remove(Player.Instance);
        }

        ai = heros[0];
        player = Player.Instance;
    }

    void Update() {
        // ai stays null until ResetCameraPos runs, so nothing is checked before then; isCatched
        // makes the failure fire only once.
        if (ai == null || isCatched) {
            return;
        }

        if (Time.frameCount % 2 == 0)
        {
            // Example: AI at x 10 and player at x 12.5 gives 13 >= 12.5, so the player is caught.
            if (ai.cachedTransform.position.x + MIN_DIS >= player.cachedTransform.position.x)
            {
                isCatched = true;
                PlayerFail();
            }
        }
    }

    void PlayerFail() {
        player.CanMountPet = false;
        player.CanUseItem = false;
        player.Controllable = false;
        StartCoroutine(AiFlyToPlayer());
    }

    IEnumerator AiFlyToPlayer() {
        // With the run motor, gravity and the physical check object turned off, the coroutine can
        // move the AI by its transform alone.
        ai.GetComponent<RunMotor>().enabled = false;
        ai.cachedRigidBody2D.gravityScale = 0;
        ai.cachedTransform.Find("PhysicalCheck").gameObject.SetActive(false);
        ai.CharacterView.FindChild("JumpEffect").SetActive(true);
        yield return new WaitForEndOfFrame();
        if (ai.playerAnimator != null) {
            ai.playerAnimator.Play("FinalJumpUp");
        }

        Vector2 normal = player.cachedTransform.position - ai.cachedTransform.position;
        // Moves at 10 units per second toward the player's current position, re-aimed each frame,
        // until within 0.5 units.
        while (normal.magnitude > 0.5f) {
            Vector2 moveDis = normal.normalized;
            ai.cachedTransform.Translate(10 * moveDis * Time.deltaTime);
            yield return new WaitForEndOfFrame();
            normal = player.cachedTransform.position - ai.cachedTransform.position;
        }

        SceneManager.LoadScene("Client_NewUI");

        SparkSingleton<AudioManager>.Instance.StopMusic();

        SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
        SparkSingleton<UIManager>.Instance.popMenu("LoseMenuPVE", true);
    }
}
