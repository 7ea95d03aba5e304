/*
 * A monster placed on a map node. It holds its model, damage, copy number and cooldown, raises
 * events when damage or copy number change, and runs test and death behaviour through state
 * machines. Initialize takes a model and a flag saying whether the monster was generated.
 * Generated monsters start visible and are destroyed outright when killed. The evade and horror
 * state machines are built from the model's templates the first time each test runs. In play mode,
 * Initialize calls Use on the collection manager with the model, and Kill calls Release.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_NodeMonster : MoM_NodeFeature
	{
		/// <summary>
		/// The numeric values are the copy IDs that GetSpriteForToken turns into sprite names.
		/// </summary>
		public enum TokenType
		{
			None	=	0,
			Red		=	1,
			Green	= 	2,
			Violet	=	3,
			White	=	4,
			Blue	=	5,
			Yellow	=	6,
		}

		[SerializeField]
		private int _copyId;
		/// <summary>
		/// Defaults to 5 until Initialize copies the model's value.
		/// </summary>
		public int Toughness = 5;

		[SerializeField]
		private MonsterModel _model;
		private PlayMakerFSM _movementFsm;
		private PlayMakerFSM _horrorFSM;
		private LocalizationPacket _name;
		private int _damageCount;

		public delegate void DamageChangedDelegate(int newDamCount);
		public event DamageChangedDelegate DamageChanged;

		public delegate void CopyIDChangedDelegate(int newId);
		public event CopyIDChangedDelegate CopyIDChanged;

		[SerializeField]
		private int _cooldown = 0;

		private bool _wasGenerated;
		private bool _isDead;

		public MonsterModel Model { get { return _model; } }
		public void Initialize(MonsterModel model, bool wasGenerated)
		{
			_model = model;

			if(_model != null)
			{
				this.InitializeImage(_model.Image);
				Toughness = _model.Toughness;
			}

			_wasGenerated = wasGenerated;
			// Generated monsters start visible, while other monsters start with _isVisible false.
			_isVisible    = _wasGenerated;

			// Outside play mode, for example when Initialize runs in the editor, the model is not
			// passed to the collection manager.
			if(Application.isPlaying)
			{
				MoMDBManager.CollectionManager.Use(_model);
			}
		}

		/// <summary>
		/// Negative values are clamped to 0, so setting -2 stores 0.
		/// </summary>
		public int Cooldown { get { return _cooldown; } set { _cooldown = Mathf.Max(value, 0); } }
		public bool IgnoreNormalActivation { get { return _model != null && _model.IgnoreNormalActivation; } }
		public bool WasGenerated { get { return _wasGenerated; } }

		public bool IsDead
		{
			get { return _isDead; }
			set
			{
				_isDead = value;
			}
		}

		/// <summary>
		/// True after Kill while the main state machine has not yet finished, so the death sequence
		/// is still running.
		/// </summary>
		public bool IsExecutingDeathSequence { get { return _isDead && _fsm != null && _fsm.Fsm != null && !_fsm.Fsm.Finished; } }

		// Prefer the monster override name instead of the any monster info stored
		public LocalizationPacket MonsterName
		{
			get
			{
				// An override name set on this monster takes priority over the model's name. With
				// neither, the result is null.
				return (_name != null) ? _name : (_model != null) ? _model.Name : null;
			}

			set
			{
				if(_name != value)
				{
					_name = value;
				}
			}
		}
		public Sprite Image
		{
			get
			{
				if(_model == null || _model.Image == null)
				{
					return null;
				}

				// A model image without a path yields no sprite instead of loading an asset.
				if(!_model.Image.HasPath)
				{
					return null;
				}

				return _model.Image.Asset;
			}
		}

		public int DamageCount
		{
			get
			{
				return _damageCount;
			}

			set
			{
				// The change check runs before clamping. Setting -3 when damage is 0 therefore
				// stores 0 but still raises DamageChanged with 0.
				if(_damageCount != value)
				{
					_damageCount = value;

					if(_damageCount < 0)
					{
						_damageCount = 0;
					}

					if(DamageChanged != null)
						DamageChanged(_damageCount);
				}
			}
		}

		public int CopyID
		{
			get
			{
				return _copyId;
			}
			set
			{
				// Listeners hear only real changes, so setting the same ID again raises nothing.
				if( _copyId != value )
				{
					_copyId = value;

					if(CopyIDChanged != null)
						CopyIDChanged(_copyId);
				}
			}
		}

		protected override bool IsFsmSerialized
		{
			get { return !_wasGenerated; }
		}

		// When destroyGameObject is false - The object will remain, but trigger the death sequence
		// This is because we can't actually play animations and other interesting stuffs
		public void Kill(bool destroyGameObject)
		{
			// A second Kill is ignored, so the model is released only once.
			if(_isDead) return;

			_isDead = true;
			// Damage is written to the field directly, so DamageChanged does not fire on death.
			_damageCount = Toughness;

			MoMDBManager.CollectionManager.Release(_model);

			if(destroyGameObject || _wasGenerated)
			{
				// Generated monsters are destroyed whatever destroyGameObject says, and their test
				// state machines are not stopped first.
				if(_wasGenerated)
				{
					Destroy(gameObject);
					return;
				}

				if(_movementFsm != null && _movementFsm.Fsm != null)
				{
					_movementFsm.Fsm.Stop();
				}

				if(_horrorFSM != null && _horrorFSM.Fsm != null)
				{
					_horrorFSM.Fsm.Stop();
				}
			}
			else
			{
				if(_fsm != null)
				{
					// Without destruction, the main state machine receives the death start event,
					// and IsExecutingDeathSequence reports true until it finishes.
					_fsm.Fsm.Event(MoM_Globals.Event_Monster_Death_Start);
				}

				if(_movementFsm != null && _movementFsm.Fsm != null)
				{
					_movementFsm.Fsm.Stop();
				}

				if(_horrorFSM != null && _horrorFSM.Fsm != null)
				{
					_horrorFSM.Fsm.Stop();
				}
			}
		}

		public void AttackTest()
		{
			// Each test does nothing unless the monster menu view is visible.
			if(!MenuViewManager<MoM_NodeMonster>.IsVisible) return;

			MoM_MonsterManager.InvestigatorAttackTest(_model.Type);
		}

		public void EvadeTest()
		{
			if(!MenuViewManager<MoM_NodeMonster>.IsVisible) return;

			if(_movementFsm == null)
			{
				// The using block disposes _model.Evade once its template asset has been turned
				// into a component.
				using(_model.Evade)
				{
					_movementFsm = CreateFSMFromTemplate("FSM: Movement", _model.Evade.Asset);
				}
			}

			if(_movementFsm != null)
			{
				// The start event is sent through the coroutine after a 0.1 second wait.
				StartCoroutine(CoroutineRunTest(_movementFsm, MoM_Globals.Event_Monster_Evade_Start, 0.1f));
			}
		}

		public void HorrorTest()
		{
			if(!MenuViewManager<MoM_NodeMonster>.IsVisible) return;

			if(_horrorFSM == null)
			{
				using(_model.Horror)
				{
					_horrorFSM = CreateFSMFromTemplate("FSM: Horror", _model.Horror.Asset);
				}
			}

			if(_horrorFSM != null)
			{
				StartCoroutine(CoroutineRunTest(_horrorFSM, MoM_Globals.Event_Monster_Horror_Start, 0.1f));
			}
		}

		protected override void OnReveal()
		{
			base.OnReveal();

			// Revealing adds the monster to the shared monster list and records it as the most
			// recent monster.
			Manager<MoM_NodeMonster>.AddItem(this);

			MoM_MonsterManager.MostRecentMonster = this;
		}

		IEnumerator CoroutineRunTest(PlayMakerFSM fsmComp, string eventName, float delay)
		{
			if(fsmComp != null)
			{
				if(delay > 0f)
				{
					yield return new WaitForSeconds(delay);
				}

				fsmComp.SendEvent(eventName);
			}
		}

		private PlayMakerFSM CreateFSMFromTemplate(string fsmName, FsmTemplate template)
		{
			if(template == null) return null;

			// Each call adds a new component, which is why callers store the result and build it
			// only once.
			PlayMakerFSM fsmComp = gameObject.AddComponent<PlayMakerFSM>();
			fsmComp.SetFsmTemplate(template);
			fsmComp.FsmName = fsmName;
			return fsmComp;
		}

		public LocalizationPacket GetMovementLocalization()
		{
			return new LocalizationPacket() { Key = "UI_NEXT" };
		}

		public static string GetSpriteForToken(int copyId)
		{
			TokenType type = (TokenType)copyId;

			if(type == TokenType.None) return null;

			// The enum name forms the sprite name, so copy ID 3 gives "monsterIDViolet" and 0
			// gives null. An ID outside the enum prints as its number, so 7 gives "monsterID7".
			return "monsterID" + type;
		}
	}
}
