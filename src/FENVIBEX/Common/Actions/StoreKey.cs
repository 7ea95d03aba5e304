/*
 * PlayMaker action that copies the key string of a localization packet into a string variable,
 * logging an error when the packet or the result variable is missing, and finishing in every case.
 */
namespace FENVIBEX.Common.Actions
{
	using HutongGames.PlayMaker;

	[ActionCategory("FENVIBEX Common")]
	[Tooltip("Store the given key into the given string variable")]
	public class StoreKey : FsmStateAction
	{
		public LocalizationPacket Key;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmString StoreResult;
		
		public override void Reset()
		{
			StoreResult = null;
		}
		
		public override void OnEnter()
		{
			if(StoreResult != null)
			{
				if(Key != null)
				{
					StoreResult.Value = Key.Key;
				}
				else
				{
					DebugBehaviour.LogError("Key is required");
				}
			}
			else
			{
				DebugBehaviour.LogError("Result variable is required");
			}
			
			Finish();
		}
	}
}
