/*
 * Drives the game camera from a focus point and a zoom level. Panning, snapping and moves change
 * the focus transform. The camera parent is placed by interpolating position, rotation and scale
 * between the zoom-out and zoom-in marker transforms. Static methods look up the singleton and do
 * nothing without it. Timed moves run one at a time as a coroutine that eases the position, steps
 * the zoom linearly and reports completion through a callback. Bounds checking pulls a focus point
 * that has left MapBounds back to the nearest MapTile.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.Common
{
	public class CameraController : SingletonBehaviour<CameraController>
	{
		public delegate void CameraMoveFinishedDelegate();

		private SpringPositionNew _spring;
		
		[SerializeField]
		private Transform _focusPoint;
		[SerializeField]
		private Transform _cameraParent;
		
		[SerializeField]
		private Transform _zoomInMax;
		[SerializeField]
		private Transform _zoomOutMax;
		
		private Coroutine _movingCoroutine;
		private CameraMoveFinishedDelegate _callbackFinished;
		
		// Helpers
		public Bounds CameraBounds;
		public Transform ClosestRestTransform;
		
		public Vector2 PanScale = Vector2.one;
		public float ZoomScale = 1.0f;
		
		private AnimationCurve _animationCurve 	= AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		
		// our current zoom from 0 to 1, where 1 is full zoom in.
		private float _curZoom = 1f;
		
		public static Transform FocalPoint { get { CameraController inst = (s_instance as CameraController); return inst != null ? inst._focusPoint : null; } }
		
		public static float ZoomPercentage { get { CameraController inst = (s_instance as CameraController); return inst != null ? inst._curZoom : 0f; } }

		public static void Drag(Vector2 delta)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
			{
				// The delta is applied in the focus point's local space, and a spring rather than
				// a snap starts if the result leaves the map bounds.
				inst._focusPoint.localPosition += (Vector3)delta;
				
				ConstrainToBounds(false);
			}
		}
		
		public static void Scroll(float delta)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				inst.ImplForceZoom( inst._curZoom + delta * inst.ZoomScale );
		}
		
		public static void ForceZoom(float percentage)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				inst.ImplForceZoom(percentage);
		}
		
		// used to explicitly set camera
		public static void SnapCameraTo(Vector3 worldPos)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				inst._focusPoint.position = worldPos;
		}
		
		public static void SnapCameraTo(Vector3 worldPos, float zoomPercentage)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
			{
				inst._focusPoint.position = worldPos;
				inst.ImplForceZoom(zoomPercentage);
			}
		}
		
		public static void MoveCameraTo(Vector3 worldPos)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				inst.ImplMoveCameraTo(worldPos, 1.5f, inst._curZoom, null);
		}

		public static void MoveCameraTo(Vector3 worldPos, float duration)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				inst.ImplMoveCameraTo(worldPos, duration, inst._curZoom, null);
		}

		public static void MoveCameraTo(Vector3 worldPos, float duration, float zoomPercentage)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				inst.ImplMoveCameraTo(worldPos, duration, zoomPercentage, null);
		}
		
		public static void MoveCameraTo(Vector3 worldPos, float duration, CameraMoveFinishedDelegate callbackFinished)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				inst.ImplMoveCameraTo(worldPos, duration, inst._curZoom, callbackFinished);
		}

		public static void MoveCameraTo(Vector3 worldPos, float duration, float zoomPercentage, CameraMoveFinishedDelegate callbackFinished)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				inst.ImplMoveCameraTo(worldPos, duration, zoomPercentage, callbackFinished);
		}
		
		/// <summary>
		/// True only while a timed move's coroutine holds its handle; snaps, drags and springs do
		/// not count.
		/// </summary>
		public static bool IsCameraMoving { get { CameraController inst = (s_instance as CameraController); return inst != null && inst._movingCoroutine != null; } }

		public static bool ConstrainToBounds(bool immediate)
		{
			CameraController inst = (s_instance as CameraController);
			if (inst != null)
				return inst.ImplConstrainToPoint(immediate);
			else
				return false;
		}
		
		public static void SetSpringEnable(bool isEnabled)
		{
			CameraController inst = (s_instance as CameraController);
			
			if (inst != null && inst._spring != null)
			{
				inst._spring.enabled = isEnabled;
			}
		}
		
		// Initialize
		protected override void Initialize()
		{
			
		}
		
		// Set the focus point to the tile closest to the given position.
		private bool ImplConstrainToPoint(bool immediate)
		{
			if (_focusPoint != null)
			{
				Vector3 pos = _focusPoint.position;

				// A running spring means a correction is already under way. The method returns
				// false then and when the point is inside the bounds, and true only when it
				// applies a correction.
				if (_spring != null && _spring.enabled)
					return false;
				
				if (MapBounds.Contains(pos))
					return false;
				
				// find a MapTile that is closest
				MapTile tile = MapTileManager.GetClosestTile(pos);
				if (tile != null)
				{
					pos = tile.transform.position;
				}
				else // MapBounds has no tiles, clamp to border.
				{
					pos = MapBounds.ClampToBounds(pos);
				}
				
				if (immediate)
				{
					_focusPoint.position = pos;
				}
				else
				{
					// Moves the focus point toward the target in world space, independent of time
					// scale.
					_spring = SpringPositionNew.Begin(_focusPoint.gameObject, pos, 2f);
					_spring.ignoreTimeScale = true;
					_spring.worldSpace = true;
				}

				return true;
			}
			return false;
		}
		
		private void ClampToBounds(Vector3 translationWorldSpace)
		{
			if (_focusPoint == null)
				return;
			
			Vector3 newPos = _focusPoint.position + translationWorldSpace;
			if (!MapBounds.Contains(newPos))
				return;
			
			_focusPoint.position = newPos;
		}
		
		// Linearly interpolate between the two zoom camera and our camera parent.
		private void ImplForceZoom(float percentage)
		{
			if (_cameraParent == null)
				return;
			
			// A value of 0.25 puts the parent a quarter of the way from the zoom-out marker to the
			// zoom-in one. Because an unchanged value returns early, the parent is not placed
			// until the zoom first changes from 1.
			percentage = Mathf.Clamp(percentage, 0f, 1f);
			
			if (_curZoom == percentage)
				return;

			_cameraParent.position = Vector3.Lerp(_zoomOutMax.position, _zoomInMax.position, percentage);
			_cameraParent.rotation = Quaternion.Lerp(_zoomOutMax.rotation, _zoomInMax.rotation, percentage);
			_cameraParent.localScale = Vector3.Lerp(_zoomOutMax.localScale, _zoomInMax.localScale, percentage);
			
			_curZoom = percentage;
		}
		
		private void ImplMoveCameraTo(Vector3 worldPos, float duration, float zoomPercentage, CameraMoveFinishedDelegate callbackFinished)
		{
			if (_movingCoroutine != null)
			{
				StopCoroutine(_movingCoroutine);
				
				// This callback is most likely never called after the stop.
				if (_callbackFinished != null)
				{
					// An interrupted move still fires its caller's callback, before the new move
					// replaces it.
					_callbackFinished();
					_callbackFinished = null;
				}
			}
			
			_callbackFinished = callbackFinished;
			_movingCoroutine  = StartCoroutine(CoroutineMoveCameraTo(worldPos, duration, zoomPercentage));
		}
		
		private IEnumerator CoroutineMoveCameraTo(Vector3 worldPos, float duration, float zoomPercentage)
		{
			if (_focusPoint != null)
			{
				// The full duration is added to GameController.InputDelay when the move starts,
				// even if the move is later interrupted.
				GameController.InputDelay += duration;
				
				Vector3 startPosition = _focusPoint.position;
				
				float startZoomLevel = _curZoom;
				float zoomRange = (zoomPercentage - _curZoom);
				
				// Targets within 0.1 units with a zoom change under 0.01 skip the animation but
				// still wait 0.2 seconds before finishing.
				if (Mathf.Abs(zoomRange) < 0.01f && Vector3.SqrMagnitude(worldPos - startPosition) < 0.01f)
				{
					yield return new WaitForSeconds(0.2f);
				}
				else
				{
					float elapsedTime = 0f;
					float percentage = 0f;
					while (percentage <= 1f)
					{				
						// Position follows the ease-in-out curve while zoom moves linearly with
						// elapsed time over duration. The loop ends on the first frame past 1, so
						// a 1.5-second move at 60 fps takes about 90 frames.
						_focusPoint.position = Vector3.Lerp(startPosition, worldPos,  _animationCurve != null ? _animationCurve.Evaluate (percentage) : percentage);
						ImplForceZoom( startZoomLevel + (percentage * zoomRange) );
						
						elapsedTime += Time.deltaTime;
						percentage 	 = elapsedTime / duration;
						
						yield return null;
					}
				}
				
				// The loop can end just short of the target, so the final position and zoom are set exactly.
				_focusPoint.position = worldPos;
				ImplForceZoom(zoomPercentage);
				
				_movingCoroutine = null;
			}
			
			if (_callbackFinished != null)
			{
				// Cleared before the call, so a move the callback starts keeps its own callback.
				CameraMoveFinishedDelegate callback = _callbackFinished;
				_callbackFinished = null;
				callback();
			}
		}
	}
}
