/*
 * Sets up a ProCamera2D rig in Start: no horizontal smoothing, a fixed offset, an added distance
 * limit, speed-based zoom and shake components. StartFollow toggles between two modes. When true,
 * the camera follows the player with vertical smoothing and the normal zoom values. When false, it
 * uses no vertical smoothing and zoom thresholds and speeds of 100. StopFollow only disables
 * ProCamera2D.
 */
using UnityEngine;

using Com.LuisPedroFonseca.ProCamera2D;

public class PlayerCamera : MonoBehaviour {

		public ProCamera2D pc2d;
		/// <summary>
		/// Created in Start, so it is null if StartFollow is set before Start runs.
		/// </summary>
		public ProCamera2DSpeedBasedZoom zoom;
		bool startFollow;
	
		public void Start()
		{
				pc2d.HorizontalFollowSmoothness = 0;
				pc2d.OverallOffset = new Vector2(2.8f, 1.8f);

				ProCamera2DLimitDistance2 pc2DLimit;
				pc2DLimit = gameObject.AddComponent<ProCamera2DLimitDistance2>();

				zoom = gameObject.AddComponent<ProCamera2DSpeedBasedZoom>();
				zoom.CamVelocityForZoomOut = 22;
				zoom.CamVelocityForZoomIn = 15;
				zoom.ZoomInSpeed = 15;
				zoom.ZoomOutSpeed = 22;
				zoom.ZoomInSmoothness = 2.5f;
				zoom.ZoomOutSmoothness = 0.68f;
				zoom.MaxZoomInAmount = 1;
				zoom.MaxZoomOutAmount = 1.3f;

				ProCamera2DShake pc2DShake = gameObject.AddComponent<ProCamera2DShake>();
		}

		public bool StartFollow
		{
				get
				{
						return startFollow;
				}
				set
				{
						startFollow = value;
						if(startFollow)
						{
								pc2d.enabled = true;
								// Clears every target so that Player.Instance becomes the only one
								// followed. This needs a Player in the scene.
								pc2d.RemoveAllCameraTargets(0);
								pc2d.AddCameraTarget(Player.Instance.transform, 1, 1, 0);

								pc2d.VerticalFollowSmoothness = 0.3f;
								// These restore the same zoom values Start assigned, undoing the
								// 100s set when following stops.
								if (zoom != null)
								{
										zoom.CamVelocityForZoomOut = 22;
										zoom.CamVelocityForZoomIn = 15;
										zoom.ZoomInSpeed = 15;
										zoom.ZoomOutSpeed = 22;
								}
						}
						else
						{
								pc2d.VerticalFollowSmoothness = 0;

								zoom.CamVelocityForZoomIn = 100; //默认为15
								zoom.ZoomInSpeed = 100;
								zoom.CamVelocityForZoomOut = 100;//默认为22
								zoom.ZoomOutSpeed = 100;
						}
				}
		}

		public void StopFollow()
		{
				pc2d.enabled = false;
		}
}
