namespace VocabActivity
{
	/// <summary>Where the tutor's word lists get their test ids.</summary>
	public static class CreatorForm
	{
		public static int NextId = 1;
	}
}
