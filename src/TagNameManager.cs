/// <summary>
/// タグ名
/// </summary>
public static class TagNameManager
{
	public static class TAG
	{
		public const string PLAYER = "PLAYER";
	}
}
