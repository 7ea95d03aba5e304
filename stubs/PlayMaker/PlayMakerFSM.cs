// Stand-in for PlayMaker's PlayMakerFSM component (global namespace): owns one Fsm, starts it on Start and updates it each frame.
using System;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	[SerializeField]
	private Fsm fsm = new Fsm();

	[SerializeField]
	private FsmTemplate fsmTemplate;

	[NonSerialized]
	private bool _disabled;

	public Fsm Fsm
	{
		get { return fsm; }
	}

	public string FsmName
	{
		get { return fsm.Name; }
		set { fsm.Name = value; }
	}

	// The Fsm's own state array (same instances as Fsm.ActiveState).
	public FsmState[] FsmStates
	{
		get { return fsm.States; }
	}

	public string ActiveStateName
	{
		get { return fsm.ActiveStateName; }
	}

	public FsmVariables FsmVariables
	{
		get { return fsm.Variables; }
	}

	// Replaces the FSM by a copy of the template's (a name set before, other than the default, is kept).
	public void SetFsmTemplate(FsmTemplate template)
	{
		if (fsm != null && fsm.Started)
		{
			fsm.Stop();
		}
		string keptName = fsm != null ? fsm.Name : null;
		fsmTemplate = template;
		fsm = template != null && template.fsm != null ? FsmCopier.Copy(template.fsm) : new Fsm();
		if (!string.IsNullOrEmpty(keptName) && keptName != "FSM")
		{
			fsm.Name = keptName;
		}
		else if (template != null && string.IsNullOrEmpty(fsm.Name))
		{
			fsm.Name = template.name;
		}
		fsm.Init(this);
	}

	public void SendEvent(string eventName)
	{
		fsm.Event(eventName);
	}

	private void Awake()
	{
		if (fsm == null)
		{
			fsm = new Fsm();
		}
		else if (!fsm.Initialized && (fsm.Started || fsm.Finished || fsm.ActiveState != null))
		{
			// An engine copy of a running component: start again from the serialized data only.
			fsm = FsmCopier.Copy(fsm);
		}
		if (fsmTemplate != null && !fsm.Initialized && (fsm.States == null || fsm.States.Length == 0))
		{
			SetFsmTemplate(fsmTemplate);
		}
		fsm.Init(this);
	}

	private void OnEnable()
	{
		if (_disabled)
		{
			_disabled = false;
			fsm.OnEnable();
		}
	}

	private void Start()
	{
		if (!fsm.Started && !fsm.Finished)
		{
			fsm.Start();
		}
	}

	private void Update()
	{
		fsm.Update();
	}

	private void OnDisable()
	{
		_disabled = true;
	}

	private void OnDestroy()
	{
		if (fsm.Started)
		{
			fsm.Stop();
		}
	}
}
