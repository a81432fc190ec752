/// <summary>
/// 達成条件
/// </summary>
public static class Achieve
{
	/// <summary>
	/// The values are the judge positions that EndingFlgManager.JudgeEnding takes.
	/// </summary>
	public static class CONDITION_TYPE
	{
		public const int GO_AREA = 1;		//別の島へ移動した
	}
}
