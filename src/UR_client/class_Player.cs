/*
 * Player is the Hero subclass for the local player. It is found lazily as a scene-wide singleton
 * and reports a fixed group id. Each physics tick runs the base update, copies the rigidbody
 * velocity and then runs a camera check. The Camera and FlyControl references are fetched on
 * demand, so drag input only works once those lookups have succeeded. Missile aim requests are
 * reference counted, and one shared marker object lives while any request is open.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Spine;
using Com.LuisPedroFonseca.ProCamera2D;

public partial class Player : Hero
{
		private int PlayerID = 1;		//玩家ID
		private Vector2 aniAdjustSpeed = Vector2.zero;
		//最大视野参数
		private const float maxDetectDistance = 30;
		private const float camParamY0 = 3.5f;
		private const float camParamY1 = 15f;
		private const float camParamV0 = 14f;
		private const float camParamV1 = 8f;
		protected static Player instance;

		static float MIN_CAMERA_SIZE = -5;
		static float MAX_CAMERA_SIZE;
		static float EFFECT_CAMERA_SIZE;
		static float IGNORE_SIZE_CHANGE = 0.2f;
		static float CAM_ENLARGE_SPEED = 4; 
		static float CAM_CLOSE_SPEED = 0.8f;
		static float EFFECT_RESIZE_SPEED = 5;


		/// <summary>
		/// Searches the scene on first use, and again on every access while no Player exists,
		/// because FindObjectOfType returns null then.
		/// </summary>
		public static Player Instance
		{
				get
				{
						if(null == instance)
						{
								instance = GameObject.FindObjectOfType<Player>();
						}
						return instance;
				}
		}

		/// <summary>
		/// The getter returns 1 whatever is assigned, while the setter still stores the value in
		/// the base.
		/// </summary>
		public override int GroupId
		{
				get {
						return 1;
				}
				set {
						base.GroupId = value;
				}
		}

		private GameObject appear;
		int layerMask;
		Camera cam;
		

		/// <summary>
		/// Destroys only the Player component, not its GameObject. Clearing the field makes the
		/// next Instance access search the scene again.
		/// </summary>
		public static void DestroyInstance()
		{
				if(null != instance)
				{
						GameObject.Destroy(instance);
						instance = null;
				}
		}

		protected override void  Start ()
		{
				cam = GetComponentInChildren<Camera>();

				base.Start();
				layerMask = LayerMask.GetMask("Ground");
				Application.targetFrameRate = 30;
		}

		public void OnDestroy()
		{
				Application.targetFrameRate = 30;
		}

		/// <summary>
		/// Runs only on every tenth frame (frames 10, 20, 30 ...), so the animator's ySpeed can lag
		/// by up to nine frames.
		/// </summary>
		public void LateUpdate()
		{
				if ((Time.frameCount % 10) != 0)
						return;
				if (viewTrans.localRotation != viewTransRotation)
				{
				}
				setAnimatorFloat("ySpeed", ySpeed);
		}

		protected override void FixedUpdate()
		{
				base.FixedUpdate();
				aniAdjustSpeed = cachedRigidBody2D.velocity;

				adjustCamera();
		}

		PlayerCamera pCam;
		public PlayerCamera PlayerCam
		{
				set {
						pCam = value;
						cam = pCam.GetComponent<Camera>();
				}
				get {
						return pCam;
				}
		}

		public void CamZoomIn()
		{
		}
		public void CamZoomOut()
		{
		}

		void CancelEffect()
		{
			camCloseUp = false;
		}

		/// <summary>
		/// If the camera is missing, it is looked up again and the check ends for this tick. Once
		/// the run has finished, the camera's Animator is removed.
		/// </summary>
		void adjustCamera()
		{
				if(null == cam)
				{
						cam = GetComponentInChildren<Camera>();
						return;
				}
				if (RunStatus == HeroRunStatus.Finish)
				{
						Animator camAni = cam.GetComponent<Animator>();
						UnityEngine.Object.Destroy(camAni);
						return;
				}
		}
		float effectCamSize;
		bool camCloseUp;
		public bool CamCloseUp
		{
				set
				{
						camCloseUp = value;
				}
				get {
						return camCloseUp;
				}
		}

		public void ShakeCamera()
		{
		}

		FlyControl flycontrol;
		/// <summary>
		/// The first call only caches FlyControl and drops that drag. Later calls pass it the touch
		/// position and the player's screen position, which is computed through cam.
		/// </summary>
		public void DoDragHero(Vector2 ScreenPos)
		{
				Vector3 screenPos = cam.WorldToScreenPoint(cachedTransform.position);

				if (null == flycontrol)
				{
						flycontrol = GetComponent<FlyControl>();
				}
				else
				{
						flycontrol.DoDragHero(ScreenPos, (Vector2)screenPos);
				}
		}

		/// <summary>
		/// As in DoDragHero, the first call only caches FlyControl and does not finish the drag.
		/// </summary>
		public void FinishDragHero()
		{
				if (null == flycontrol)
				{
						flycontrol = GetComponent<FlyControl>();
				}
				else
				{
						flycontrol.FinishDragHero();
				}
		}

		public override void InitPropCount(int count)
		{
				base.InitPropCount(count);
				this.postNotification(ClientBattleManager.Evt2String[EvtType.OnBtnItemInit], count);
		}

		/// <summary>
		/// Counts open aim requests. The first AddMissileAim loads the marker and parents it. Each
		/// RemoveMissileAim lowers the count, and the marker is destroyed when the count reaches
		/// zero. A remove at zero does nothing.
		/// </summary>
		int missileAimCount;
		GameObject missileAim;
		public void AddMissileAim()
		{
				string path = "Client/Character/Effect/MissileAim";
				if(null == missileAim)
				{
						missileAim = Resources.Load<GameObject>(path).Clone();
						missileAim.setParent(currentView.ShieldHolder, 1f);
				}
				missileAimCount++;
		}

		public void RemoveMissileAim()
		{
				if (missileAimCount == 0)
						return;
				missileAimCount--;
				if(missileAimCount == 0)
				{
						GameObject.Destroy(missileAim);
				}
		}

}

public partial class Player
{
}

public partial class Player
{
		/// <summary>
		/// 障碍检测点
		/// </summary>
		protected RaycastHit2D[] raycastHits = new RaycastHit2D[5];
		Vector2 rayStart = new Vector2();
		Vector2 rayEnd = new Vector2();
}
