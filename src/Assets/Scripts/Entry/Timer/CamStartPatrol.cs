/*
 * Drives the camera target before a race. Start detaches the child Camera and gives it a
 * ProCamera2D that follows this transform. In PVP type 6 it places the target at a spawn position;
 * otherwise it moves the target along pathParent's children with chained TweenPosition moves.
 * onPlayerTriggerStart, whose name equals the subscribed event's value, stops the tween, attaches
 * a PlayerCamera, parents the target to the player's CameraHolder and flags the run as started.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using Spark;

public class CamStartPatrol : SparkBehaviour
{
    public GameObject pathParent;
    public Transform m_BlackManPos;
    private Camera cam;
    private Transform[] paths;
    private ProCamera2D pc2d;
    private TweenPosition tp;
    private int pathIndex = 2;
    private bool enableTween = true;
    private float traceTime = 0.25f;
    private const float Patrol_Speed = 3;
    public void Start()
    {
        // cam is null on the first Start; a later call only resets targets on the existing
        // ProCamera2D.
        if (cam == null)
        {
			cam = GetComponentInChildren<Camera> ();
			cam.fieldOfView = 60f;
            // Unparenting lets ProCamera2D move the camera on its own, following this transform as
            // its target.
            cam.transform.parent = null;

            pc2d = cam.gameObject.AddComponent<ProCamera2D>();
            pc2d.AddCameraTarget(transform);
        }
        else
        {
            pc2d.CenterTargetOnStart = true;
            pc2d.RemoveAllCameraTargets();
            pc2d.AddCameraTarget(transform);
            pc2d.VerticalFollowSmoothness = 0;
        }

        // Black men start at the parent's position, others at the m_BlackManPos child named by
        // SpwanIndex, and no patrol is set up.
        if (!ClientBattleManager.Instance.IsPVE && PVPPrepareMenu.rewardPVPType == 6) {
            AccountWaitInfo info = ClientBattleManager.Instance.GetHeroInfoById ((int)RalbeTia.Models.UserData.Instance.UserID);
            if (info.isBalckMan) {
                cachedTransform.position = new Vector3 (cachedTransform.parent.position.x, cachedTransform.parent.position.y, cachedTransform.position.z);
            } else {
                Transform doorPos = m_BlackManPos.Find (info.SpwanIndex.ToString ());
                cachedTransform.position = new Vector3 (doorPos.position.x, doorPos.position.y, cachedTransform.position.z);
            }
            SparkNotification.Instance.AddListener (this, StartTrigger.EVENT_PLAYER_TRIGGER_START);
            return;
        }
		// GetComponentsInChildren puts pathParent's own transform at index 0, so paths[1] is the
		// first waypoint and pathIndex 2 is the next target.
		paths = pathParent.GetComponentsInChildren<Transform>();
		cachedTransform.position = new Vector3(paths[1].position.x, paths[1].position.y, cachedTransform.position.z);
        tp = NGUITools.AddMissingComponent<TweenPosition>(cachedGameObject);
        // Each finished tween calls startPatrol again, chaining one tween per waypoint until
        // pathIndex runs past the end.
        tp.onFinished.Add(new EventDelegate(this, "startPatrol"));


        startPatrol();

        SparkNotification.Instance.AddListener(this, StartTrigger.EVENT_PLAYER_TRIGGER_START);
    }

    public void EnableTween(bool enable)
    {
        if (enable == true)
        {
            enableTween = true;
            startPatrol();
        }
        else
        {
            enableTween = false;
            // Resetting to 2 means re-enabling heads for the second waypoint; the camera does not
            // jump back to paths[1].
            pathIndex = 2;
            Destroy(tp);
        }
    }
    public void startPatrol()
    {
        if (!enableTween)
        {
            return;
        }

        if (pathIndex >= paths.Length)
        {
            return;
        }

        Transform currPath = paths[pathIndex++];
        // Example: 9 units at speed 3 tweens for 3 s.
        float distance = (currPath.position - cachedTransform.position).magnitude;

        CamPathProperty prop = currPath.GetComponent<CamPathProperty>();
		float speed = Patrol_Speed;
        if (prop != null)
        {
            speed = prop.PatrolSpeed;
        }


        tp = TweenPosition.Begin(cachedGameObject, distance / speed, currPath.position, true);
    }

    public void onPlayerTriggerStart()
    {
        Transform camHolder = Player.Instance.cachedTransform.FindChild("CameraHolder").transform;
        Destroy(tp);
        tracePlayer(camHolder);
    }

    private void tracePlayer(Transform camHolder)
    {

        // AddMissingComponent reuses a PlayerCamera already on the camera.
        PlayerCamera playerCam = NGUITools.AddMissingComponent<PlayerCamera>(cam.gameObject);
        playerCam.pc2d = pc2d;
        playerCam.StartFollow = true;
        Player.Instance.PlayerCam = playerCam;

        cachedTransform.SetParent(camHolder);
        Vector3 camPos = cachedTransform.localPosition;
        // Zeroing local x and y centres the target on the holder and keeps its z.
        camPos.x = camPos.y = 0;
        cachedTransform.localPosition = camPos;

        ClientBattleManager.Instance.isPlayerStartRun = true;
    }

    public void OnDestroy()
    {
        // In PVE the detached camera object is left alive.
        if (cam != null && !ClientBattleManager.Instance.IsPVE)
        {
            Destroy(cam.gameObject);
        }

    }
}
