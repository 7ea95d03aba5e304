/*
 * PlayMaker action that moves a game object under a new parent, or to the scene root when the
 * parent variable holds no object. It can also zero the object's local position and rotation, then
 * finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.GameObject)]
	[Tooltip("Sets the Parent of a Game Object.")]
	public class SetParent : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The Game Object to parent.")]
		public FsmOwnerDefault gameObject;

		[Tooltip("The new parent for the Game Object.")]
		public FsmGameObject parent;

		[Tooltip("Set the local position to 0,0,0 after parenting.")]
		public FsmBool resetLocalPosition;

		[Tooltip("Set the local rotation to 0,0,0 after parenting.")]
		public FsmBool resetLocalRotation;

		public override void Reset()
		{
			gameObject = null;
			parent = null;
			resetLocalPosition = null;
			resetLocalRotation = null;
		}

		public override void OnEnter()
		{
			// If no target object resolves, nothing changes, but the action still finishes.
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if(go != null)
			{
				// Reparenting comes first because local position and rotation are measured against
				// the new parent; resetting them before it would place the object relative to the
				// old one.
				go.transform.parent = parent.Value == null ? null : parent.Value.transform;

				if (resetLocalPosition.Value)
				{
					go.transform.localPosition = Vector3.zero;
				}

				if (resetLocalRotation.Value)
				{
					go.transform.localRotation = Quaternion.identity;
				}
			}
			Finish();
		}

	}
}
