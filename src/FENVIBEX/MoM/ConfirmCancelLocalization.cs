namespace FENVIBEX.MoM
{
	/// <summary>
	/// The two button labels of a confirm/cancel message.
	/// </summary>
	public class ConfirmCancelLocalization
	{
		public readonly LocalizationPacket Confirm;
		public readonly LocalizationPacket Cancel;

		public ConfirmCancelLocalization(LocalizationPacket confirm, LocalizationPacket cancel)
		{
			Confirm = confirm;
			Cancel = cancel;
		}
	}
}
