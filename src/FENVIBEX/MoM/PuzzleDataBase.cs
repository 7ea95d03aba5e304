namespace FENVIBEX.MoM
{
	/// <summary>
	/// Class that holds data specific to Puzzles.  It will be used for Persistence.
	/// </summary>
	public abstract class PuzzleDataBase
	{
		/// <summary>
		/// Whether or not the puzzle has been completed
		/// </summary>
		public bool Completed;

		/// <summary>
		/// How many times the party has attempted this puzzle
		/// </summary>
		public int TotalMoves;
	}
}
