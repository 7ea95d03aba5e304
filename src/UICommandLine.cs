using UnityEngine;

using FENVIBEX.MoM;

/// <summary>
/// This script is intended to be used as part of a command
/// prompt to be able to execute certain commands. It requires
/// an input field, which has a caption label to display the
/// provided inputs. It is expected to be added to the side of
/// the screen, similar to an app drawer, an input field could
/// be added on the left side with a caption field on the top
/// representing the entered text. A tween position component
/// should be added and its properties set in order to act as
/// the show/hide component.
/// </summary>
public class UICommandLine : MonoBehaviour
{
	#region Public Members
	/// <summary>
	/// Tween position component used to animate showing and hiding
	/// the input field.
	/// </summary>
	[SerializeField] private TweenPosition _tweenShowHide = null;

	/// <summary>
	/// UIInput component the player can use to submit commands to.
	/// </summary>
	[SerializeField] private UIInput _input = null;

	/// <summary>
	/// Label to display the result of the last command. Notice this
	/// does not actually display all the elements of command and the
	/// outputs coming from these, use the Text Display for that.
	/// </summary>
	[SerializeField] private UILabel _labelOutput = null;

	/// <summary>
	/// Returns whether the commande line is open and can accept commands or
	/// is closed and hidden from view.
	/// </summary>
	public static bool IsOpen { get { return s_isOpen; } }
	#endregion

	#region Private Members
	/// <summary>
	/// Character used to split the command string words.
	/// </summary>
	private static readonly char[] kSplitter = {' '};

	/// <summary>
	/// Indicates whether this component is open and accepting input or closed.
	/// </summary>
	private static bool s_isOpen = false;

	private const string kSpawnMonster = "cl_spawnmonster";
	private const string kMoMClientSave = "cl_save";
	private const string kPrintCollection = "cl_printcollection";
	private const string kShowDebug = "cl_showdebug";
	#endregion

	#region Public Methods
	#if UNITY_EDITOR || UNITY_STANDALONE
	/// <summary>
	/// Parses the user input and executes the command entered.
	/// </summary>
	/// <param name="args">
	/// Array of words where the first element is the command and the
	/// remaining its input arguments.
	/// </param>
	/// <returns>
	/// Null if the command was executed correctly or a warning or
	/// error message or invalid arguments.
	/// </returns>
	public static string ExecuteCommand(params string[] args)
	{
		if(args == null || args.Length < 1 || string.IsNullOrEmpty(args[0]))
		{
			return "No command given";
		}
		
		int expectedArgs = 0;
		bool argError = false;

		switch(args[0].ToLower())
		{
		case kSpawnMonster:
			{
				if(GameController.CurrentPhase != GamePhase.Investigator)
				{
					return "This command can only be executed during the investigator phase";
				}
				
				if(args.Length < 2)
				{
					argError = true;
					expectedArgs = 1;
				}
				else
				{
					MonsterModel monsterModel = null;
					int monsterModelID = -1;

					// get the monster asset for the id/assetref given.
					if(int.TryParse(args[1], out monsterModelID))
					{
						monsterModel = MoMDBManager.CollectionManager.GetMonster(monsterModelID, false);
						if(monsterModel == null)
						{
							return string.Format("Unable to spawn monster with id {0}. Id is unknown or an insufficient number remain.", monsterModelID);
						}
					}
					else
					{
						monsterModel = MoMDBManager.CollectionManager.GetMonster(args[1], false);
						if(monsterModel == null)
						{
							return string.Format("Unable to spawn monster with asset name {0}. Name is unknown or an insufficient number remain.", args[1]);
						}
					}
					
					if(monsterModel != null)
					{
						if(MoM_MonsterManager.SpawnMonster(monsterModel, (args.Length < 3 ? null : args[2])) != null)
						{
							return "Successfully spawned a " + monsterModel.name;
						}
						return "Unable to spawn a " + monsterModel.name;
					}
				}
			}
			break;
		case kMoMClientSave:
			{
				if(!GameController.CanSave)
				{
					return "This command cannot be executed right now";
				}
				
				GameController.Save();
			}
			break;
		case kPrintCollection:
			{
				if(GameController.CurrentPhase != GamePhase.Investigator)
				{
					return "This command can only be executed during the investigator phase";
				}
				
				MoMDBManager.CollectionManager.PrintAvailableFeatures();
			}
			break;
		case kShowDebug:
			{
				if(args.Length < 2)
				{
					argError = true;
					expectedArgs = 1;
				}
				else
				{
					int showDebug = -1;
					if(int.TryParse(args[1], out showDebug))
					{
						MoM_GameViewManager.ShowDebugInfo = (showDebug > 0);
					}
					else
					{
						return string.Format("Unable to read {0} as a number.", args[1]);
					}
				}
			}
			break;
		default:
			{
				return "Unknown command";
			}
		}
		
		if(argError)
		{
			return string.Format("Insufficent number of arguments provided. {0} given, expected {1}.", args.Length - 1, expectedArgs);
		}
		
		return null;
	}
	#endif
	#endregion

	#region SPLAT Methods
	/// <summary>
	/// Opens the command line menu to accept commands from the player.
	/// </summary>
	private void Show()
	{
		s_isOpen = true;
		_tweenShowHide.PlayForward();
	}

	/// <summary>
	/// Closes the command line menu to ignore commands from the player.
	/// </summary>
	private void Hide()
	{
		s_isOpen = false;
		_tweenShowHide.PlayReverse();
	}

	/// <summary>
	/// Look for the tilda (~) key when either shift key is pressed.
	/// </summary>
	private void Update()
	{
		if(Input.GetKey(KeyCode.LeftShift)
		   || Input.GetKey(KeyCode.RightShift))
		{
			// look for the tilda key pressed
			if(Input.GetKeyDown(KeyCode.BackQuote))
			{
				if(_input != null && !_input.isSelected)
				{
					if(s_isOpen)
					{
						Hide();
					}
					else
					{
						Show();
					}
				}
			}
		}
	}
	
	public void OnSubmit()
	{
		if(_input != null)
		{
			
			#if UNITY_EDITOR || UNITY_STANDALONE
			string outcome = ExecuteCommand(_input.value.Split(kSplitter, System.StringSplitOptions.RemoveEmptyEntries));
			#else
			string outcome = null;
			#endif
			
			// echo back the inputed command into the input panel
			if(_labelOutput != null)
			{
				_labelOutput.text += "\r\n" + _input.value;
			}
			
			// if there was an outcome message present it in the
			// output label.
			if(!string.IsNullOrEmpty(outcome) && _labelOutput != null)
			{
				_labelOutput.text += "\r\n" + outcome;
			}
			
			_input.value = string.Empty;
		}
	}
	
	public void OnTweenFinished()
	{
		if(_input != null)
		{
			_input.isSelected = s_isOpen;
		}
	}
	#endregion
}
