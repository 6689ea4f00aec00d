namespace BitmapsStudy
{
	public class Study
	{
		/// <summary>
		/// The application variant whose images BrandBitmapCollection hands out.
		/// </summary>
		public enum AppType
		{
			DEFAULT,
			Primary
		}
	}
}
